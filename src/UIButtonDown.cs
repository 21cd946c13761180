/*
 * Moves a Button's press animation and its click reaction to the moment the pointer goes down
 * rather than when it is released.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;

public class UIButtonDown : MonoBehaviour, IPointerDownHandler {
	private Animator anim;
	public UnityEvent clickDownEvent = new UnityEvent();
	[SerializeField] private float autoForceNormalAnim = 0.5f;
	private string animTriggerPressed = string.Empty;
	private string animTriggerNormal = string.Empty;

	#region IPointerDownHandler implementation

	public void OnPointerDown (PointerEventData eventData)
	{
		if(anim) {
			anim.SetTrigger(animTriggerPressed);
			// After autoForceNormalAnim seconds, the saved normal trigger returns the button to
			// its idle look.
			if(autoForceNormalAnim > 0) {
				Invoke("ForceNormalAnim", autoForceNormalAnim);
			}
		}

		clickDownEvent.Invoke();
	}

	void ForceNormalAnim() {
		anim.SetTrigger(animTriggerNormal);
	}

	void Start() {
		Button button = gameObject.GetComponent<Button>();
		if(button == null) {
			return;
		}

		// Clearing the Button's own triggers stops it from playing them, and OnPointerDown plays
		// them instead. Without a Button, anim stays null and only the event fires.
		animTriggerPressed = button.animationTriggers.pressedTrigger;
		button.animationTriggers.pressedTrigger = string.Empty;
		
		if(autoForceNormalAnim > 0) {
			animTriggerNormal = button.animationTriggers.normalTrigger;
			button.animationTriggers.normalTrigger = string.Empty;
		}

		anim = gameObject.GetComponent<Animator>();
	}


	#endregion
}
