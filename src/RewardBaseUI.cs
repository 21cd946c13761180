using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reward base UI. Rewards derive from this, which sets the title, subtitle, tokens to view (what token type,
/// such as a character token), and the button that presents info/details about the reward. The ones that derive
/// from this provide more detail and customization.
/// </summary>
public class RewardBaseUI : MonoBehaviour {

	[SerializeField] protected Text titleText;
	[SerializeField] protected Text subtitleText;
	[SerializeField] protected GameObject tokenContainer;

	public Button detailButton;

	protected string detailString = string.Empty;

	/// <summary>
	/// Activates the child of the token container with the given name.
	/// </summary> <param name="name">Name.</param>
	protected void ActivateChild(string name) {
		// Null and unknown names are ignored, leaving every token hidden.
		if(name != null) {
			Transform child = tokenContainer.transform.Find(name);
			if(child != null) {
				child.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Open the UI with a reward detail in it, which may provide more detail than the outer UI.
	/// </summary>
	private void OnDetailClick() {
		// The texts are disabled during the copy so the detail clone starts with its title and
		// subtitle hidden, then re-enabled on the original.
		titleText.enabled = false;
		subtitleText.enabled = false;
		GameObject detailReward = Instantiate(gameObject);
		// Layout components are removed so the clone keeps the copied position and scale rather
		// than being resized by the parent layout.
		if(detailReward.GetComponent<LayoutElement>()) {
			Destroy(detailReward.GetComponent<LayoutElement>());
		}
		if(detailReward.GetComponent<ContentSizeFitter>()) {
			Destroy(detailReward.GetComponent<ContentSizeFitter>());
		}
		detailReward.transform.SetParent(gameObject.transform.parent);
		detailReward.transform.position = gameObject.transform.position;
		detailReward.transform.localScale = gameObject.transform.localScale;
		titleText.enabled = true;
		subtitleText.enabled = true;

		UIManager.Instance.TutorialDimScreenOn();
		UIManager.Instance.GameObjectToTutorial(detailReward, true);

		// uses tutorial popup, but without a time limit, can exit any time
		DefaultPopup popup = UIManager.Instance.InstantiateTutorialPopup(detailString,
			null,
			() => {
				// Closing the popup clears the dim and the highlighted clone together.
				UIManager.Instance.TutorialOffAndRemoveAll();
			});
		popup.SetImage(GameResourceName.popupMasterHappy);
	}

	/// <summary>
	/// Initialize the button to open the detail screen.
	/// </summary> <param name="buttonsContainer">Buttons container.</param>
	public void InitButton(Transform buttonsContainer) {
		// The detail button is optional on some reward prefabs.
		if(detailButton == null) {
			return;
		}
		detailButton.onClick.AddListener(OnDetailClick);
		// The button is moved into a shared container, keeping its world position.
		detailButton.transform.SetParent(buttonsContainer, true);
	}
}
