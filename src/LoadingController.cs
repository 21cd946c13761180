using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoadingController : MonoBehaviour {
	[SerializeField] Text loadingText;

	public void SetText(string newText){
		loadingText.text = newText;
	}

	void Start() {
		StartCoroutine(Load());
	}

	IEnumerator Load() {
		// this condition only happens in the dev environment when you launch the start scene without actually launching a real start (loading)
		// scene. No worries for force quit inside the real game, as the start scene is never open afterwards and thus loads the base level
		if(FindObjectOfType<GameManager>() != null) {
			yield break;
		}

		Application.backgroundLoadingPriority = ThreadPriority.High;
		// Additive, so this loader scene stays loaded alongside level 1.
		yield return Application.LoadLevelAdditiveAsync(1);
	}
}
