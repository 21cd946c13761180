/*
 * Instantiates the EffectManagers prefab from Resources under the given parent and returns its
 * component, or null if the prefab has none.
 */
using UnityEngine;

public class EffectManagers : SingletonBehaviour<EffectManagers>
{
	public static EffectManagers Create(Transform parentTransform)
	{
		var prefab = Resources.Load<GameObject>("Prefabs/EffectManagers");
		var gameObject = Instantiate(prefab);
		gameObject.transform.parent = parentTransform;
		return gameObject.GetComponent<EffectManagers>();
	}
}
