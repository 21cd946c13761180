/*
 * Fills the collect-loot tutorial label with its translated text on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialCollectLootUI : MonoBehaviour {


	public Text collectLootText;
	
	void Awake () {
		this.collectLootText.text = Translator.Instance.Translate( Translator.TranslatorKeys.TutorialCollectLoot);
	}
}
