/*
 * Moves a coin from one point to another over half a second, then destroys it and plays the
 * collect sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingCoinUI : MonoBehaviour
{
	Vector2 from;
	Vector2 to;
	float currentPos;

	public void Init(Vector2 from, Vector2 to)
	{
		this.from = from;
		this.to = to;
		transform.position = from;
	}

	void Update()
	{
		// Advances 2 units per second, so it passes 1 after about 0.5 s, e.g. around 30 frames at
		// 60 fps; the frame that passes 1 destroys the coin instead of moving it.
		currentPos += Time.deltaTime * 2.0f;

		if (currentPos > 1.0f)
		{
			Destroy(this.gameObject);

			AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxCoinCollect));
		}
		else
		{
			transform.position = Vector2.Lerp(from, to, currentPos);
		}
	}
}
