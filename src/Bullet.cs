/*
 * Drives one projectile spawned by BulletFactory. It owns a Movement component that moves it,
 * decides what happens on trigger contact, and releases its managed audio source and its factory
 * entry when it is destroyed. An enemy-side bullet that touches a player with reflectBullets set
 * turns into a player bullet and flies back along its path. Otherwise it can halt and damage the
 * player. Player bullets, whether they started that way or were reflected, hurt enemies that still
 * have health and are not summoning.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bullet : MonoBehaviour
{
    public BulletData data;
    public Movement currentMovement;
    public BulletFactory factory;
    public AudioSource audioSource;
    /// <summary>
    /// Set when a reflected enemy bullet turns against enemies. OnTriggerEnter2D checks this flag
    /// alongside data.isPlayerBullet because every bullet of a type shares the same BulletData, so
    /// that shared data is left unchanged.
    /// </summary>
    bool wasConvertedToPlayerBullet = false;

    void Awake()
    {
        // The Movement is created in Awake so it exists as soon as AddComponent<Bullet> returns,
        // since BulletFactory.Create calls currentMovement.Move right afterwards. The player
        // reference needs a live Match.
        currentMovement = gameObject.AddComponent<Movement>();
        currentMovement.stepInitCallBack = MovementStepInitCallback;
        currentMovement.player = Match.Instance.player;
    }

    /// <summary>
    /// Hands the audio source back to AudioManager, which destroys it and drops it from volume
    /// tracking, then stops movement and removes this bullet from the factory's list.
    /// BulletFactory.Create must have set factory before this runs.
    /// </summary>
    private void OnDestroy()
    {
        if (this.audioSource != null)
        {
            AudioManager.Instance.RemoveManagedAudioSource(this.audioSource);
        }
        if (currentMovement != null)
            currentMovement.Stop();
        factory.elements.Remove(this);
    }

    public void MovementStepInitCallback(MovementData _m)
    {}

    public void DestroySelf()
    {
        Destroy(gameObject);
    }

    void TurnIntoPlayerBullet()
    {
        wasConvertedToPlayerBullet = true;
        SetPlayerBulletComponents();
    }

    void InvertDirection()
    {
        // Reverses the current heading by adding 180 degrees to the angle of the movement vector.
        // For example, a vector (0, -1) gives atan2 = -90, so the new angle is 90 and the bullet
        // moves straight up. The original speed is kept, and the movement list is replaced by this
        // single fixed-direction step.
        var newMovement = new MovementData();
        newMovement.angle = 180f + Mathf.Atan2(currentMovement.movementVector.y, currentMovement.movementVector.x) * Mathf.Rad2Deg;
        newMovement.speed = currentMovement.data.speed;
        newMovement.seconds = 5f; // destroy even if the player doesn't hit anything in this time
        newMovement.canLeaveArena = true;
        newMovement.type = "fixedDirection";
        currentMovement.Move(
            new MovementData[] { newMovement }, 0f, false, () => DestroySelf());
        RotateGraphic();
    }

    public void RotateGraphic()
    {
        if (data.rotateWithMovement)
        {
            // Subtracting 90 degrees lines the local +Y axis up with the direction of travel. For
            // example, a rightward vector (1, 0) gives 0 - 90 = -90 degrees.
            float angle = Mathf.Atan2(currentMovement.movementVector.y, currentMovement.movementVector.x) * Mathf.Rad2Deg - 90;
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }
    }

    public void SetPlayerBulletComponents()
    {
        // A dynamic body with no gravity is added only if none exists yet. Unity reports 2D
        // trigger contacts only when at least one collider in the pair has a Rigidbody2D.
        if (gameObject.GetComponent<Rigidbody2D>() == null)
        {
            Rigidbody2D body = gameObject.AddComponent<Rigidbody2D>();
            body.isKinematic = false;
            body.gravityScale = 0f;
            body.mass = 1f;
            body.drag = 100f;
            body.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        }

        // Turning the collider into a trigger makes contacts arrive through OnTriggerEnter2D
        // rather than as physical collisions.
        CircleCollider2D collider = gameObject.GetComponent<CircleCollider2D>();
        if(collider != null)
            collider.isTrigger = true;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (data.isPlayerBullet || wasConvertedToPlayerBullet)
        {
            if (other.gameObject.CompareTag("Enemy"))
            {
                Enemy e = other.gameObject.GetComponent<Enemy>();
                // Hits on dead or summoning enemies are ignored and do not use up the bullet.
                if (e.health > 0 && !e.IsSummoining())
                {
                    e.Hurt(data.isPlayerFinalAttackObject ? eHurtType.Ranged_Special :
                        eHurtType.Ranged_Normal, data.damage, false);
                    AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxEnemyHitSpecial));
                    if (data.destroyOnHit) DestroySelf();
                }
            }
        }
        else
        {
            if (other.gameObject.CompareTag("Player"))
            {
                Player p = other.gameObject.GetComponent<Player>();

                // Reflection takes priority over damage: a reflectable bullet that hits a
                // reflecting player deals no damage and is redirected instead of being destroyed.
                if (p.data.reflectBullets && data.canBeReflected)
                {
                    TurnIntoPlayerBullet();
                    InvertDirection();
                }
                else
                {
                    // A null immunity list means the player has no immunities. A matching entry
                    // skips both the halt and the damage, but the bullet is still destroyed or
                    // redirected below.
                    if (p.data.bulletImmunities == null || !IsPlayerImmune(p.data.bulletImmunities))
                    {
                        if (data.haltsPlayerMovement)
                        {
                            p.HaltMovement();
                        }

                        if (data.damage != 0)
                        {
                            p.Hurt(data.damage, this.gameObject.name, true);
                        }
                    }

                    // A bullet that is not destroyed on hit switches to its on-hit movements and
                    // destroys itself when they finish. If neither setting applies, the bullet
                    // carries on unchanged.
                    if (data.destroyOnHit) DestroySelf();
                    else if ( data.onHitMovements != null )
                        currentMovement.Move(data.onHitMovements, 0f, false, () => DestroySelf());
                }
            }
        }
    }

    /// <summary>
    /// Checks the bullet's type key against each entry in turn. bulletType is written into the data
    /// by BulletFactory.Create.
    /// </summary>
    private bool IsPlayerImmune(string[] immunities)
    {
        for ( int i = 0; i < immunities.Length; ++i )
        {
            if (immunities[i] == data.bulletType)
            {
                return true;
            }
        }

        return false;
    }
}
