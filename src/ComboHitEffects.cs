/*
 * Spawns a kill flash as a child of this object, scaled by the combo and removed after a fixed
 * time.
 */
using UnityEngine;

/// <summary>
/// The flash at each kill, bigger as the combo grows.
/// </summary>
public class ComboHitEffects : SingletonBehaviour<ComboHitEffects> {

	[SerializeField] private GameObject hitPrefab;
	[SerializeField] private float scalePerCombo = 0.1f;
	[SerializeField] private float maxScale = 2f;
	[SerializeField] private float seconds = 0.5f;

	public void CreateHit(Vector3 position, int combo) {
		GameObject hit = Instantiate(hitPrefab);
		hit.transform.parent = transform;
		hit.transform.position = position;
		// With the default values, combo 5 gives 1 + 5 × 0.1 = 1.5, while combo 15 would give 2.5
		// and is capped at 2.
		float scale = Mathf.Min(1 + combo * scalePerCombo, maxScale);
		hit.transform.localScale = new Vector3(scale, scale, scale);
		Destroy(hit, seconds);
	}
}
