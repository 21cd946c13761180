/*
 * Plays a click sound on a UI control by hooking the first one found among Toggle, UIButtonDown
 * and Button, in that order.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour {
	
	void Awake () {
		Button button = GetComponent<Button>();
		UIButtonDown customButtonScript = GetComponent<UIButtonDown>();
		Toggle toggle = GetComponent<Toggle>();

		if (toggle != null) {
			// The toggle's new value is ignored, so switching on and off both click.
			toggle.onValueChanged.AddListener(delegate(bool unused) {
				PlaySound();
			});
		} else if (customButtonScript != null) {
			customButtonScript.clickDownEvent.AddListener(PlaySound);
		} else {
			button.onClick.AddListener(PlaySound);
		}
	}
	private void PlaySound() {
		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxButtonClick),1,1,0,false,true);
	}
}
