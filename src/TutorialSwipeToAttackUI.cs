/*
 * Fills the swipe-to-attack tutorial label with its translated text on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialSwipeToAttackUI : MonoBehaviour {


	public Text swipeToAttackText;
	
	void Awake () {
		this.swipeToAttackText.text = Translator.Instance.Translate( Translator.TranslatorKeys.TutorialSwipeToAttack);
	}
}
