/*
 * Tracks timed power-ups on the player, with one end time per enum value in Time.time, where 0
 * means inactive. Each active power-up has a coroutine that sends update events every frame and
 * removes the power-up when it expires. When invincibility expires, it damages nearby enemies and
 * clears bullets. A Player is needed on the same GameObject.
 */
using System;
using UnityEngine;
using System.Collections;

public class PlayerPowerUpsController : MonoBehaviour {
	
	public Action<PowerUpType, float> OnPowerUpAdded;
	public Action<PowerUpType, float, float> OnPowerUpUpdate;
	public Action<PowerUpType> OnPowerUpRemoved;

	/// <summary>
	/// Indexing by (int) value works only if the enum's values run from 0 with no gaps.
	/// </summary>
	private float[] powerUps = new float[Enum.GetNames(typeof(PowerUpType)).Length];
	private IEnumerator[] powerUpsCoroutines = new IEnumerator[Enum.GetNames(typeof(PowerUpType)).Length];

	private Player player;

	private void Awake() {
		player = gameObject.GetComponent<Player>();
	}

	public bool HasPowerUp(PowerUpType _type) {
		// For example, an end time of 12 at time 10 gives true; at time 12 or later it gives
		// false.
		return powerUps[(int) _type] > Time.time;
	}

	public bool HasPowerUpByName(string powerup) {
		foreach (PowerUpType type in Enum.GetValues(typeof(PowerUpType))) {
			if (type.ToString() == powerup) {
				return HasPowerUp(type);
			}
		}
		return false;
	}
	
	public float PowerUpSecondsLeft(PowerUpType _type) {
		return powerUps[(int) _type] - Time.time;
	}
	
	public void AddPowerUp(PowerUpType _type, float _seconds) {
		// Nothing is added while a life is lost.
		if (player.IsLiveLost) return;

		int type = (int) _type;
		float endTime = Time.time + _seconds;

		// A power-up is only extended, never shortened: with 5 s left, adding 3 s is ignored. The
		// old coroutine is stopped and a removed event fires before the added event.
		if (powerUps[type] < endTime) {
			if (powerUps[type] > 0) {
				RemovePowerUp(_type);
			}
			powerUps[type] = endTime;
			powerUpsCoroutines[type] = PowerUpCoroutine(_type, _seconds);
			if (OnPowerUpAdded != null) {
				OnPowerUpAdded(_type, _seconds);
			}
			StartCoroutine(powerUpsCoroutines[type]);
		}
	}

	private IEnumerator PowerUpCoroutine(PowerUpType type, float seconds) {
		
		float endTime = Time.time + seconds;
		while (Time.time < endTime) {
			if (OnPowerUpUpdate != null) {
				OnPowerUpUpdate(type, endTime - Time.time, seconds);
			}
			yield return null;
		}
		RemovePowerUp(type);

		if (type == PowerUpType.invincibility) {
			EndOfInvincibility();
		}
	}

	private void EndOfInvincibility() {
		PowerUpData data = ConfigData.Instance.GetPowerUpData(PowerUpType.hitAllEnemies.ToString());
		Vector3 pos = Match.Instance.player.transform.position;
		float destroyDistance = ConfigData.Instance.data.endOfInvincibilityDestroyDistance;
		// The damage value comes from the hit-all-enemies config.
		Match.Instance.enemyFactory.HurtAllWithinDistance(data.value, pos, destroyDistance);
		Match.Instance.bulletFactory.DestroyAllWithinDistance(pos, destroyDistance);

		GameObject go = GameResources.Instance.CreateInstance(GameResourceName.pfxEndOfVengeance, pos);
		MonoBehaviour.Destroy(go, data.secondsItLasts);
		AudioManager.Instance.PlaySound(
			GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxPowerUpDestroyAll));
	}

	public void RemovePowerUp(PowerUpType type) {
		int iType = (int)type;
		// The > 0 test means removing an inactive power-up fires no event.
		if (powerUps[iType] > 0) {
			StopCoroutine(powerUpsCoroutines[iType]);
			powerUps[iType] = 0;
			if (OnPowerUpRemoved != null) {
				OnPowerUpRemoved(type);
			}
		}
	}
	
	public void RemoveAllPowerUps() {
		foreach (PowerUpType type in Enum.GetValues(typeof(PowerUpType))) {
			RemovePowerUp(type);
		}
	}
	
	private void OnDestroy () {
		RemoveAllPowerUps();
	}
}
