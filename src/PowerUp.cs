/*
 * A pickup that blinks in its last second, destroys itself at dissapearAt, and on touching the
 * living player runs its effect through the factory. On destruction it removes itself from the
 * factory's list.
 */
using UnityEngine;

public class PowerUp : MonoBehaviour {
	
	public PowerUpData data;
	public Movement currentMovement;
	public float dissapearAt;
	public PowerUpFactory factory;

	private void Update () {
		// 0 means it never disappears by time.
		if (this.dissapearAt != 0) {
			if (this.dissapearAt - Time.time < 1) {
				Renderer[] rs = this.gameObject.GetComponentsInChildren<Renderer>();
				foreach(Renderer r in rs) {
					// Two frames visible, then two frames hidden.
					r.enabled = Time.frameCount % 4 < 2;
				}
			}
			if (Time.time >= this.dissapearAt) {
				MonoBehaviour.Destroy(this.gameObject);
			}
		}
	}

	private void OnTriggerEnter2D(Collider2D other) {
		if (other.gameObject.CompareTag("Player") && !Match.Instance.player.IsLiveLost) {
			Match.Instance.powerUpFactory.ExecutePowerUp(this.data);
			Destroy(gameObject);
		}
	}
	
	private void OnDestroy () {
		this.factory.elements.Remove(this);
	}
}
