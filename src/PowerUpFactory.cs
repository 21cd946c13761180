/*
 * Spawns pickups from config into one container object and lists them in elements, which each
 * PowerUp leaves when destroyed. ExecutePowerUp matches data.type against enum names.
 * Hit-all-enemies acts at once. The others register a timed power-up and attach an effect object
 * to the player, destroyed after secondsItLasts. Invincibility also gets its own looping audio
 * source, with handlers for removal and pause.
 */
using UnityEngine;

public class PowerUpFactory {
	private GameObject powerupContainer;

	public MonoBehaviourList<PowerUp> elements = new MonoBehaviourList<PowerUp>();

	public PowerUpFactory (Transform parentObject) {
		this.powerupContainer = new GameObject("PowerUp");
		this.powerupContainer.transform.parent = parentObject;
	}
	
	public PowerUp Create (string _type, Vector2 _position) {

		PowerUpData data = ConfigData.Instance.data.powerUpTypes[_type];

		GameObject go = GameResources.Instance.CreateInstanceByName(data.prefabName);
		go.tag = "PowerUp";
		go.name = "PowerUp " + _type;
		go.transform.parent = this.powerupContainer.transform;
		go.transform.localScale = new Vector3(data.scale, data.scale, data.scale);
		// Z is set from cameraDistance.
		go.transform.position = new Vector3(_position.x, _position.y, data.cameraDistance);

		PowerUp component = go.AddComponent<PowerUp>();
		component.data = data;
		component.factory = this;
		// The pickup's lifetime starts at creation.
		component.dissapearAt = Time.time + data.secondsBeforeDissapearing;
		
		this.elements.Add(component);

		// A Movement is added only when the config lists movements.
		if (data.movements != null) {
			component.currentMovement = go.AddComponent<Movement>();
			component.currentMovement.player = Match.Instance.player;
			component.currentMovement.Move(data.movements);
		}

		return component;
	}

	public void ExecutePowerUp(PowerUpData data) {
		Vector3 pos = Match.Instance.player.transform.position;
		// A type that matches none of the branches does nothing.
		if (data.type == PowerUpType.hitAllEnemies.ToString()) {
			
			// The config value is the damage dealt to every enemy.
			Match.Instance.enemyFactory.HurtAll(data.value);

			Match.Instance.bulletFactory.DestroyAll();

			GameObject go = GameResources.Instance.CreateInstance(GameResourceName.pfxHitAllEnemies, pos);
			MonoBehaviour.Destroy(go, data.secondsItLasts);
			AudioManager.Instance.PlaySound(
				GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxPowerUpDestroyAll));

		} else if (data.type == PowerUpType.slowMotion.ToString()) {
			Match.Instance.player.powerUpsController.AddPowerUp(PowerUpType.slowMotion, data.secondsItLasts);
			
			GameObject go = GameResources.Instance.CreateInstance(GameResourceName.pfxSlowMotion, pos);
			go.GetComponent<PowerUpEffect>().Init(Match.Instance.player, PowerUpType.slowMotion);
			// The effect follows the player, and PowerUpEffect can destroy it before the timer
			// runs out.
			go.transform.SetParent(Match.Instance.player.transform);
			MonoBehaviour.Destroy(go, data.secondsItLasts);
			AudioManager.Instance.PlaySound(
				GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxPowerUpSlowTimeHit));

		} else if (data.type == PowerUpType.armor.ToString()) {
			Match.Instance.player.powerUpsController.AddPowerUp(PowerUpType.armor, data.secondsItLasts);
			
			GameObject go = GameResources.Instance.CreateInstance(GameResourceName.pfxArmor, pos);
			go.GetComponent<PowerUpEffect>().Init(Match.Instance.player, PowerUpType.armor);
			go.transform.SetParent(Match.Instance.player.transform);
			MonoBehaviour.Destroy(go, data.secondsItLasts);
			AudioManager.Instance.PlaySound(
				GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxPowerUpShield));

		} else if (data.type == PowerUpType.invincibility.ToString()) {
			Match.Instance.player.powerUpsController.AddPowerUp(PowerUpType.invincibility, data.secondsItLasts);

			// do the audio special because if other powerup is used we need to stop this audio and play new one
			AudioSource invincibilityAudioSource = AudioManager.Instance.GetManagedAudioSource();
			GameResourceAudioName invincibilitySFX = GameResourceAudioName.sfxPowerUpInvincibility;
			bool invincibilityLoop = true;
			
			if (MatchUI.HasInstance) {
				VengeanceMode vengeanceController = MatchUI.Instance.vengeanceMode;
				// In final vengeance, a different clip plays once instead of looping.
				if (vengeanceController.IsVengeanceActive && vengeanceController.IsVengeanceFinal) {
					invincibilitySFX = GameResourceAudioName.sfxVengeanceFinal;
					invincibilityLoop = false;
				}
			}
			
			AudioManager.Instance.PlaySoundWithSource(
				invincibilityAudioSource,
				GameResources.Instance.GetAudioClip(invincibilitySFX), 1, 1, 0, invincibilityLoop);
	
			// The removal handler stays on the player's controller, where the null check makes the
			// later calls do nothing; the pause handler leaves the static event with the source.
			System.Action<bool> onPauseToggle = null;
			// The handler ignores the type, so removing any power-up releases this source and its
			// pause handler.
			Match.Instance.player.powerUpsController.OnPowerUpRemoved += delegate(PowerUpType type) {
				if (invincibilityAudioSource != null) {
					AudioManager.Instance.RemoveManagedAudioSource(invincibilityAudioSource);
					invincibilityAudioSource = null;
					Match.OnPauseToggle -= onPauseToggle;
				}
			};
			
			// The handler is stored in onPauseToggle so that the removal handler above can
			// unsubscribe it later.
			Match.OnPauseToggle += onPauseToggle = delegate(bool paused) {
				if(invincibilityAudioSource != null) {
					if(paused) {
						invincibilityAudioSource.Pause();
					} else {
						invincibilityAudioSource.UnPause();
					}
				}
			};

			GameObject go = GameResources.Instance.CreateInstance(GameResourceName.pfxInvincibility, pos);
			go.GetComponent<PowerUpEffect>().Init(Match.Instance.player, PowerUpType.invincibility);
			go.transform.SetParent(Match.Instance.player.transform);
			MonoBehaviour.Destroy(go, data.secondsItLasts);

		}
	}
}
