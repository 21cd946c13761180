/*
 * Fills the sword-not-body tutorial label with its translated text on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialSwordNotBodyUI : MonoBehaviour {


	public Text swordNotBodyText;
	
	void Awake () {
		this.swordNotBodyText.text = Translator.Instance.Translate( Translator.TranslatorKeys.TutorialSwordNotBody);
	}
}
