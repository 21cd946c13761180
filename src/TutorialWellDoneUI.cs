/*
 * Fills the well-done tutorial label with its translated text on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialWellDoneUI : MonoBehaviour {


	public Text wellDoneText;
	
	void Awake () {
		this.wellDoneText.text = Translator.Instance.Translate( Translator.TranslatorKeys.TutorialWellDone);
	}
}
