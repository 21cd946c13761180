/*
 * An effect object tied to one power-up type, which destroys itself when the player's controller
 * reports that type removed. OnDestroy unsubscribes only if Init ran.
 */
using UnityEngine;

public class PowerUpEffect : MonoBehaviour {
	
	private Player player;
	private PowerUpType type;

	public void Init(Player player, PowerUpType type) {
		player.powerUpsController.OnPowerUpRemoved += CheckPowerUpRemoved;
		this.type = type;
		this.player = player;
	}

	private void CheckPowerUpRemoved(PowerUpType type) {
		if (this.type == type) {
			Destroy(gameObject);
		}
	}
	
	private void OnDestroy () {
		if (player != null) {
			player.powerUpsController.OnPowerUpRemoved -= CheckPowerUpRemoved;
		}
	}
}
