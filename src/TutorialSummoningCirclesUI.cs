/*
 * Shows the summoning-circles tutorial text, then switches it to the kill-enemy hint after five
 * seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialSummoningCirclesUI : MonoBehaviour
{

	public Text summoningCirclesText;

	void Awake()
	{
		summoningCirclesText.text = Translator.Instance.Translate(Translator.TranslatorKeys.TutorialSummoningCircles);

		StartCoroutine(ChangeText());
	}

	IEnumerator ChangeText()
	{
		// Uses scaled time, so a paused time scale delays the switch.
		yield return new WaitForSeconds(5);
		summoningCirclesText.text = Translator.Instance.Translate(Translator.TranslatorKeys.TutorialSummoningCirclesKillEnemy);
	}
}
