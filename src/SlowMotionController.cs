/*
 * Slows game time while the match's player controller records, if the player holds the slow-motion
 * power-up, and resets it to 1 when recording stops. Deinit must be called to unsubscribe from
 * these events.
 */
using UnityEngine;

public class SlowMotionController
{
	private Player player
	{
		get
		{
			return Match.Instance.player;
		}
	}

	public SlowMotionController()
	{
		Match.Instance.playerController.OnStartRecording += OnStartRecording;
		Match.Instance.playerController.OnStopRecording += OnStopRecording;
	}

	public void Deinit()
	{
		Match.Instance.playerController.OnStartRecording -= OnStartRecording;
		Match.Instance.playerController.OnStopRecording -= OnStopRecording;
	}

	void OnStartRecording()
	{
		if (player.powerUpsController.HasPowerUp(PowerUpType.slowMotion))
		{
			Time.timeScale = player.data.slowMotionSpeed;
		}
	}

	void OnStopRecording()
	{
		Time.timeScale = 1f;
	}
}
