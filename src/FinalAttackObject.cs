/*
 * Hurts each enemy whose collider enters this trigger by damage, using hurtType, which defaults to
 * finalAttackObject.
 */
using UnityEngine;

public class FinalAttackObject : MonoBehaviour {

    public eHurtType hurtType = eHurtType.finalAttackObject;

    public float damage = 1;

    void OnTriggerEnter2D (Collider2D other) {
        if (other.gameObject.CompareTag("Enemy")) {
            Enemy enemy = other.gameObject.GetComponent<Enemy>();

            enemy.Hurt(hurtType, this.damage, false);
        }
    }
}
