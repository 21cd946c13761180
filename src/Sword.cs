/*
 * Applies this sword's hurt type and damage to enemies it touches, playing a slice sound at a
 * slightly random pitch when Hurt returns true. Touching an enemy weapon that allows sword hits
 * calls Hurt on its owner with zero damage and the last argument true.
 */
using UnityEngine;

public class Sword : MonoBehaviour
{
	[SerializeField]
	eHurtType hurtType;
	[SerializeField]
	float damage;

	public void HurtType(eHurtType hurtType, float damage)
	{
		this.hurtType = hurtType;
		this.damage = damage;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.CompareTag("Enemy"))
		{
			var enemy = other.gameObject.GetComponent<Enemy>();
			if (enemy.Hurt(hurtType, damage, false))
			{
				AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxBearSlice01), 1f, Random.Range(0.95f, 1.05f), 0f, false, true);
			}

		}
		if (other.gameObject.CompareTag("EnemySword"))
		{
			var enemyWeapon = other.gameObject.GetComponent<EnemyWeapon>();
			if (enemyWeapon.enemy.data.weapon.hitWithPlayerSword)
			{
				enemyWeapon.enemy.Hurt(hurtType, 0, true);
			}
		}	
	}
}
