/*
 * Fills the attack-invaders tutorial label with its translated text on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialAttackInvadersUI : MonoBehaviour {


	public Text attackInvadersText;
	
	void Awake () {
		this.attackInvadersText.text = Translator.Instance.Translate( Translator.TranslatorKeys.TutorialAttackInvaders);
	}
}
