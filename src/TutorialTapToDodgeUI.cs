/*
 * Fills the tap-to-dodge tutorial label with its translated text on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialTapToDodgeUI : MonoBehaviour {


	public Text tapToDodgeText;
	
	void Awake () {
		this.tapToDodgeText.text = Translator.Instance.Translate( Translator.TranslatorKeys.TutorialTapToDodge);
	}
}
