/*
 * Draws a power-up countdown. Init shows the icon for the given type and its translated name;
 * SetSeconds, given the remaining and total time, fills and colours the ring, and in the last 3
 * seconds blinks both the icon and the player. OnDestroy stops the player's blink.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpTimer : MonoBehaviour
{
		[SerializeField]
		Image timerRing;
		[SerializeField]
		Gradient ringColors;
		[SerializeField]
		Gradient blinkColors;
		[SerializeField]
		Image shieldIcon;
		[SerializeField]
		Image slowMoIcon;
		[SerializeField]
		Image invincibleIcon;
		[SerializeField]
		Image iconBase;
		[SerializeField]
		Text label;
	
		public void SetSeconds (float secondsLeft, float totalSeconds)
		{
				// The fraction of time left, clamped to 0..1, drives both the fill and the
				// gradient position: 5 of 10 seconds gives 0.5.
				float fill = Mathf.Clamp01 (secondsLeft / totalSeconds);  
				timerRing.fillAmount = fill;
				timerRing.color = ringColors.Evaluate (fill);
			
				if (secondsLeft <= 3) {
						// Sine at 4π per second: 0 at 3 s, −1 at 2.875 s, repeating every 0.5 s,
						// so two blinks per second.
						fill = Mathf.Sin ((secondsLeft - 3) * Mathf.PI * 4);
						iconBase.color = blinkColors.Evaluate (fill);
						Match.Instance.player.Blink (fill);
				} else {
						// Resets only while the colour is not yet white, so NoBlink is not called
						// on every update.
						if (iconBase.color != Color.white) {
								iconBase.color = Color.white;
								Match.Instance.player.NoBlink ();
						}
				}
		}
	
		void OnDestroy ()
		{
				Match.Instance.player.NoBlink ();
		}
	
		public void Init (PowerUpType type)
		{
				shieldIcon.enabled = false;
				slowMoIcon.enabled = false;
				invincibleIcon.enabled = false;
		
				switch (type) {
				case PowerUpType.armor:
						shieldIcon.enabled = true;
						break;
			
				case PowerUpType.slowMotion:
						slowMoIcon.enabled = true;
						break;

				case PowerUpType.invincibility:
						invincibleIcon.enabled = true;
						break;
				}
			
				label.text = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.PowerUpName, type.ToString());
			
				// 99 of 99 gives a full ring and takes the non-blinking branch.
				SetSeconds(99, 99);
				iconBase.color = Color.white;
		}
}
