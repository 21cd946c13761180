using UnityEngine;

/// <summary>
/// The match's playing field: a background and decorations scattered within the arena limits.
/// </summary>
public class Arena : MonoBehaviour {

	public ArenaData data { get; private set; }

	private GameObject decorationsContainer;

	public static Arena Create(ArenaData data) {
		Arena arena = new GameObject("Arena").AddComponent<Arena>();
		arena.data = data;
		if (data.background != null) {
			Instantiate(Resources.Load<GameObject>(data.background)).transform.parent = arena.transform;
		}
		arena.GenerateDecorations();
		return arena;
	}

	/// <summary>
	/// Replaces the decorations with numDecorations new ones, each a random pick from decorations
	/// at a random point within the arena limits.
	/// </summary>
	public void GenerateDecorations() {
		if (decorationsContainer != null) {
			Destroy(decorationsContainer);
		}
		decorationsContainer = new GameObject("Decorations");
		decorationsContainer.transform.parent = transform;
		if (data.decorations == null || data.decorations.Length == 0) {
			return;
		}
		for (int i = 0; i < data.numDecorations; i++) {
			GameObject decoration = Instantiate(Resources.Load<GameObject>(data.decorations[Random.Range(0, data.decorations.Length)]));
			decoration.transform.parent = decorationsContainer.transform;
			decoration.transform.position = data.defaultArenaLimits.GetRandomPosition();
		}
	}
}
