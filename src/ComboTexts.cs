using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floating score texts over the arena. Points texts and combo totals add their points to the
/// match score as they appear. Each kill of an attack leaves a combo text that stays until the
/// attack ends, when the texts gather at the player and the combo total replaces them.
/// </summary>
public class ComboTexts : SingletonBehaviour<ComboTexts> {

	[SerializeField] private Text textPrefab;
	[SerializeField] private float secondsShown = 1f;
	[SerializeField] private float secondsToGather = 0.2f;

	private List<GameObject> comboTexts = new List<GameObject>();

	public void CreatePointsText(Vector3 position, int points, ScoreType scoreType) {
		Match.Instance.matchStats.AddScore(points, scoreType);
		Destroy(CreateText(position, "+" + points), secondsShown);
	}

	public void CreateComboText(Vector3 position, int combo, bool isVengeanceDoubled) {
		comboTexts.Add(CreateText(position, "x" + combo + (isVengeanceDoubled ? " x2" : "")));
	}

	public void CreateComboTotalText(Vector3 position, int points, ScoreType scoreType) {
		CreatePointsText(position, points, scoreType);
	}

	public void MoveAllComboTextsTo(Vector3 position, float delay) {
		foreach (GameObject text in comboTexts) {
			iTween.MoveTo(text, iTween.Hash("x", position.x, "y", position.y, "time", secondsToGather, "delay", delay));
			Destroy(text, delay + secondsToGather);
		}
		comboTexts.Clear();
	}

	public void FadeAwayAllComboTexts() {
		foreach (GameObject text in comboTexts) {
			Destroy(text);
		}
		comboTexts.Clear();
	}

	private GameObject CreateText(Vector3 position, string label) {
		Text text = Instantiate(textPrefab);
		text.transform.SetParent(transform, false);
		text.transform.position = position;
		text.text = label;
		return text.gameObject;
	}
}
