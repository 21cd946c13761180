/*
 * Full-screen tutorial that shows translated wrong-way and right-way texts and closes itself on a
 * tap.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialDontTouchEnemies : SingletonBehaviour<TutorialDontTouchEnemies> {
	public Text wrongText;
	public Text rightText;
	public Button fullscreenButton;
	private bool keepWaiting = true;

	public static TutorialDontTouchEnemies InstantiateScreen() {
		return UIManager.Instance.InstantiateOnScreensContainer( "Prefabs/UI/TutorialDontTouchEnemies" ).GetComponent<TutorialDontTouchEnemies>();
	}

	protected override void Awake() {
		base.Awake();
		this.fullscreenButton.onClick.AddListener(FullscreenButtonClicked);
		this.wrongText.text = Translator.Instance.Translate( Translator.TranslatorKeys.DontTouchEnemiesWrongWay);
		this.rightText.text = Translator.Instance.Translate( Translator.TranslatorKeys.DontTouchEnemiesRightWay );
	}

	/// <summary>
	/// Callers can yield on the returned coroutine to wait until the screen has been dismissed.
	/// </summary>
	public Coroutine WaitForClick() {
		return StartCoroutine(WaitForClickCoroutine());
	}

	private IEnumerator WaitForClickCoroutine() {
		// Resetting keepWaiting after the two-second delay discards any earlier tap, so the screen
		// stays up for at least two seconds.
		yield return new WaitForSeconds(2);
		keepWaiting = true;
		while (keepWaiting) {
			yield return null;
		}
		Destroy( this.gameObject);
	}

	private void FullscreenButtonClicked() {
		keepWaiting = false;
	}
}
