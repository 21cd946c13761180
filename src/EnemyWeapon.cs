/*
 * Holds one enemy weapon's config. As a trigger collider, it reports contact with any object
 * tagged Player to its owning enemy through WeaponHit.
 */
using UnityEngine;

public class EnemyWeaponData
{
	public string textureName;
	public string prefabName;
	public float scale;
	public Vector3 offset;
	public float distance;
	public float initRotation;
	public bool rotateWithEnemy;
	public bool hitWithPlayerSword;
	public float damage;
}

public class EnemyWeapon : MonoBehaviour
{
	public Enemy enemy;
	public EnemyWeaponData data;

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.CompareTag("Player"))
			enemy.WeaponHit(other);
	}
}
