/*
 * Destroys its own GameObject on the first of three events: a horde ends, the player loses a life,
 * or the match clears all, and it unsubscribes from them on destroy.
 */
using UnityEngine;

public class SpecialUIPrefabController : MonoBehaviour 
{
	void Awake()
	{
		HordeManager.OnHordeDestroyedOrHordeTimeCompleted += DestroyThisObject;
		Match.Instance.player.OnLiveLost += DestroyThisObject;
		Match.OnMatchClearAll += DestroyThisObject;
	}

	void OnDestroy()
	{
		HordeManager.OnHordeDestroyedOrHordeTimeCompleted -= DestroyThisObject;
		Match.OnMatchClearAll -= DestroyThisObject;

		// The player event is only unsubscribed while a Match instance still exists.
		if (Match.HasInstance)
		{
			Match.Instance.player.OnLiveLost -= DestroyThisObject;
		}
	}

	private void DestroyThisObject()
	{
        Destroy(gameObject);
	}
}
