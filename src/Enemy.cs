/*
 * Gives each spawned enemy its per-type settings and a state machine run from Update. EnemyData is
 * the per-type configuration, and the enemy code only reads it apart from realType. An Enemy
 * starts in SummoiningStart, passes through the summoning states and then either joins a horde set
 * or plays its out-of-gate movement. After that it loops its normal movements. Hurt moves it to
 * recovering, to an after-hit movement or to dying, and a dying enemy drops loot and destroys
 * itself once hurtTimer passes. Once the state is dying, the state setter refuses every later
 * change, so late movement callbacks cannot revive it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EnemyData {

    public string textureName;
    public string prefabName;
    public string questIconPrefab;
    public int points;
    public float scale;
    public float health;
    public float recoverTimeAfterHit;
    public EnemyWeaponData weapon;
    public MovementData[] outOfGateMovements;
    public MovementData[] movements;
    public MovementData[] afterHitMovements;
    public bool forceAfterHitMovementsWhenDying;
    public float cameraDistance;
    public char code;
    public ShadowData shadow;
    public string[] lootDrop;
    public int lootChance;
    public float lootSeconds;
    public string[] tauntAnimations;
    public string hurtAudioName;
    public string killedAudioName;
    public string considerTypeAs;
    public string realType;
	public string isAltTypeOf;

	/// <summary>
	/// Matches the effective type, or the single type named by isAltTypeOf. For example, with
	/// considerTypeAs "a", realType "b" and isAltTypeOf "c", "a" and "c" match but "b" does not.
	/// </summary>
	public bool isTypeOrAltType (string testType) {
		if (testType == type) {
			return true;
		}
		if (isAltTypeOf != null && testType == isAltTypeOf) {
			return true;
		}
		return false;
	}

    /// <summary>
    /// considerTypeAs overrides realType whenever it is set, and realType is written by
    /// EnemyFactory.Create.
    /// </summary>
    public string type {
        get {
            return considerTypeAs != null ? considerTypeAs : realType;
        }
    }
    /// <summary>
    /// A negative value means the config default is used. A resolved value of zero or less skips
    /// the summoning animation entirely.
    /// </summary>
    public float summoiningSeconds = -1;
    public float invincibilitySecondsAfterSummoining = 0.25f;
    public float immobilitySecondsAfterSummoining = 1;
}

public class Enemy : MonoBehaviour {

    /// <summary>
    /// Raised from Hurt only on the hit that brings health to zero or below, with the hurt type of
    /// that hit.
    /// </summary>
    public static Action<EnemyData, eHurtType> OnEnemyKilled;

    /// <summary>
    /// Set from data.health in Start and lowered only by Hurt.
    /// </summary>
    public float health { get; private set; }

    eEnemyState state {
        get {
            return _state;
        }
        set {
            if (_state == eEnemyState.dying) {
                Debug.Log(String.Format("Dying enemy ({0}) tried to change state ({1})", name, value.ToString()));
                return;
            }
            _state = value;
        }
    }

    enum eEnemyState {
        idle,
        recovering,
        recoveringWithSpecialMove,
        outOfGate,
        moving,
        inHordeSet,
        taunt,
        dying,
        summoining,
        summoiningWait
    };

    public EnemyData data;
    public EnemyFactory factory;
    public HordeSet hordeSet;
    public int hordeSetNum;
    public bool hordeSetMoving { get; private set; }
    public float startAngle;
    public Vector2 hordeOffset;
    public float scoreMultiplier = 1;

    /// <summary>
    /// Tracks the sign of localScale.x. The sprite is assumed to face right at spawn.
    /// </summary>
    private bool facingRight = true;
    SpriteRenderer spriteRenderer;
    GameObject weaponGO;
    GameObject shadowGO;
    /// <summary>
    /// Holds the end of recovery, and while dying it holds the time at which the object is
    /// destroyed.
    /// </summary>
    float hurtTimer;
    Movement currentMovement;
    eEnemyState _state;
    int pointsWhenDying;
    float summoiningTime;
    float summoiningInvincibilityEndTime;
    float summoiningImmobilityEndTime;
    Animator animator;

    /// <summary>
    /// hordeSetPosition is the logical position advanced by HordeSetMovementUpdate, and the
    /// transform is translated to match it each frame.
    /// </summary>
    Vector3 hordeSetDestPoint;
    Vector3 hordeSetMovementVector;
    float hordeSetSpeed;
    Vector3 hordeSetPosition;

    /// <summary>
    /// AddComponent&lt;Enemy&gt; runs Awake at once, before the factory assigns data, so nothing
    /// here may read data. Start runs later, after data is set.
    /// </summary>
    void Awake() {
        animator = this.gameObject.GetComponent<Animator>();
        currentMovement = this.gameObject.AddComponent<Movement>();
        currentMovement.stepInitCallBack = MovementStepInitCallback;
        currentMovement.player = Match.Instance.player;
    }

    void Start() {
        this.spriteRenderer = GetComponent<SpriteRenderer>();
        this.health = data.health;
        Match.Instance.player.OnLiveLost += OnPlayerLiveLost;
    }

    /// <summary>
    /// Update has no taunt case, so a taunting enemy stands still until Hurt or another call sets a
    /// new state.
    /// </summary>
    void OnPlayerLiveLost () {
        if (animator != null) {
            if (state != eEnemyState.dying) {
                if (data.tauntAnimations != null && data.tauntAnimations.Length > 0) {
                    currentMovement.Stop();
                    state = eEnemyState.taunt;
                    StartCoroutine(TauntAnimation());
                }
            }
        }
    }

    IEnumerator TauntAnimation () {
        // The delay is a random 0 to 0.49 seconds, because the integer Range excludes 50, so
        // nearby enemies do not taunt in sync.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0, 50)/100.0f);
        animator.Play(data.tauntAnimations[UnityEngine.Random.Range(0, data.tauntAnimations.Length)]);
    }

    /// <summary>
    /// Removes the enemy from the horde set and the factory list so that neither keeps a destroyed
    /// enemy. The event is unsubscribed only while a Match still exists.
    /// </summary>
    void OnDestroy () {
        if (Match.HasInstance) {
            Match.Instance.player.OnLiveLost -= OnPlayerLiveLost;
        }
        if (weaponGO != null) {
            Destroy(weaponGO);
        }
        if (hordeSet != null) {
            hordeSet.RemoveEnemy(this);
        }
        if (shadowGO != null) {
            Destroy(shadowGO);
        }
        factory.elements.Remove(this);
    }

    /// <summary>
    /// The counter is raised before the early-exit path, so the immediate SummoiningDone call still
    /// pairs one decrement with it. For example, summoiningSeconds -1 with a config default of 1.5
    /// gives a 1.5 second ring, while 0 finishes at once.
    /// </summary>
    public void SummoiningStart () {
        if (hordeSet != null) {
            // numEnemiesStillSummoining == 0 means all came out of their summoining and now
            // they need to move as an horde set
            hordeSet.numEnemiesStillSummoining++;
        }
        float seconds = data.summoiningSeconds >= 0 ? data.summoiningSeconds : ConfigData.Instance.data.defaultSummoiningSeconds;
        if (animator == null || seconds <= 0) {
            SummoiningDone();
            return;
        }
        animator.Play("summon_ring_intro");
        AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxEnemySummonCircle), 1, 1, 0.25f);
        state = eEnemyState.summoining;
        this.summoiningTime = Time.time + seconds;
    }

    /// <summary>
    /// Called after the immobility time, so the enemy stays still while it appears, or by an
    /// earlier hit.
    /// </summary>
    void SummoiningDone () {
        // Pairs with the increment in SummoiningStart. Hurt may also call this early, so the
        // counter comes down exactly once per summoning.
        if (hordeSet != null) {
            hordeSet.numEnemiesStillSummoining--;
            InHordeSet(hordeSet, hordeSetNum);
        } else {
            InitialMovement(data.outOfGateMovements, startAngle);
        }
    }

    /// <summary>
    /// The offset is taken from the horde's initPosition. For example, an enemy at (3,2) with
    /// initPosition (1,1) gets the offset (2,1), which HordeSetMoveTo adds to every destination.
    /// </summary>
    public void InHordeSet(HordeSet _horde_set, int _num)
    {
        hordeSet = _horde_set;
        hordeSetNum = _num;
        hordeSet.AddEnemy(this);
        state = eEnemyState.inHordeSet;
        hordeOffset = new Vector2(this.gameObject.transform.position.x - hordeSet.initPosition.x, this.gameObject.transform.position.y - hordeSet.initPosition.y);
        hordeSetPosition = this.gameObject.transform.position;
        this.gameObject.transform.position = new Vector3(hordeSetPosition.x, hordeSetPosition.y, this.gameObject.transform.position.z);
    }

    /// <summary>
    /// Requires hordeSet to be non-null. Switching to moving lets Update start data.movements on
    /// the next frame.
    /// </summary>
    public void RemoveFromHordeSet()
    {
        hordeSet.RemoveEnemy(this);
        hordeSet = null;
        if (state != eEnemyState.dying) {
            state = eEnemyState.moving;
        }
    }

    /// <summary>
    /// Only changes the offset used by later HordeSetMoveTo calls. The enemy does not move now.
    /// </summary>
    public void HordeSetPosition(Vector2 _new_pos)
    {
        hordeOffset = new Vector2(_new_pos.x - hordeSet.initPosition.x, _new_pos.y - hordeSet.initPosition.y);
    }

    /// <summary>
    /// Places the weapon on a circle of radius distance around the enemy, where angle 0 points up.
    /// For example, angle 0 gives +distance on y, and angle 90 gives -distance on x.
    /// </summary>
    public void SetMeleeWeapon(bool _on, float _angle)
    {
        if (weaponGO == null)
        {
            return;
        }

        if (_on)
        {
            weaponGO.SetActive(true);
            weaponGO.transform.rotation = Quaternion.Euler(0f, 0f, data.weapon.initRotation + (data.weapon.rotateWithEnemy ? _angle : 0f));

            Vector3 final_pos = new Vector3(
                transform.position.x + data.weapon.offset.x - Mathf.Sin(_angle * Mathf.Deg2Rad) * data.weapon.distance,
                transform.position.y + data.weapon.offset.y + Mathf.Cos(_angle * Mathf.Deg2Rad) * data.weapon.distance,
                transform.position.z + data.weapon.offset.z
            );

            weaponGO.transform.position = final_pos;
        }
        else
        {
            weaponGO.SetActive(false);
        }
    }

    /// <summary>
    /// Atan2 gives 0 degrees for +x, and subtracting 90 makes up equal to 0, matching
    /// SetMeleeWeapon. For example, the vector (0,1) gives 90-90 = 0. A vector with x of exactly 0
    /// keeps the current facing, and _m.weapon decides whether the weapon is shown for this step.
    /// </summary>
    public void MovementStepInitCallback(MovementData _m)
    {
        float angle = Mathf.Atan2(currentMovement.movementVector.y, currentMovement.movementVector.x) * Mathf.Rad2Deg - 90;
        if (currentMovement.movementVector.x < 0 && facingRight)
        {
            transform.localScale = new Vector2(transform.localScale.x * -1, transform.localScale.y);
            facingRight = false;
        }
        if (currentMovement.movementVector.x > 0 && !facingRight)
        {
            transform.localScale = new Vector2(transform.localScale.x * -1, transform.localScale.y);
            facingRight = true;
        }
        SetMeleeWeapon(_m.weapon, angle);
    }

    /// <summary>
    /// Clamps x and y separately to the arena limits and leaves z alone. For example, x 12 with a
    /// max of 10 becomes 10.
    /// </summary>
    public Vector3 KeepWithinArenaLimits (Vector3 p) {
        Arena arena = Match.Instance.arena;
        p = new Vector3(
            Mathf.Min(Mathf.Max(p.x, arena.data.defaultArenaLimits.min.x), arena.data.defaultArenaLimits.max.x),
            p.y,
            p.z
        );
        p = new Vector3(
            p.x,
            Mathf.Min(Mathf.Max(p.y, arena.data.defaultArenaLimits.min.y), arena.data.defaultArenaLimits.max.y),
            p.z
        );
        return p;
    }

	/// <summary>
	/// Each member aims at the shared destination plus its own offset, so the formation keeps its
	/// shape unless clamping squeezes it. If the target equals the current position, Normalize
	/// yields a zero vector and the next update snaps at once, because the distance of 0 is not
	/// greater than the step.
	/// </summary>
	public void HordeSetMoveTo(Vector2 _dest, float _speed, bool keepInArena)
	{
		hordeSetDestPoint = new Vector3(_dest.x + hordeOffset.x,
										_dest.y + hordeOffset.y,
										gameObject.transform.position.z);
        if (keepInArena) {
            hordeSetDestPoint = KeepWithinArenaLimits(hordeSetDestPoint);
        }
		hordeSetMovementVector = hordeSetDestPoint - hordeSetPosition;
		hordeSetSpeed = _speed;
		hordeSetMovementVector.Normalize();
		hordeSetMoving = true;
	}

	/// <summary>
	/// Snaps to the destination when the remaining distance is not greater than this frame's step,
	/// so the enemy never overshoots. For example, a speed of 4 at dt 0.02 gives a 0.08 step.
	/// Vector2.Distance ignores z.
	/// </summary>
	void HordeSetMovementUpdate()
	{
		if (!hordeSetMoving) {
			return;
		}

		float curr_distance = Vector2.Distance(hordeSetPosition, hordeSetDestPoint);
		float movement_distance = hordeSetSpeed * Time.deltaTime;
		if (curr_distance <= movement_distance) {
			hordeSetPosition = hordeSetDestPoint;
			hordeSetMoving = false;
		} else {
			hordeSetPosition += hordeSetMovementVector * movement_distance;
		}

		// Translates by the difference rather than assigning the position, and z is left
		// unchanged.
		Vector3 trans = new Vector3(
			hordeSetPosition.x - this.gameObject.transform.position.x,
			hordeSetPosition.y - this.gameObject.transform.position.y,
			0
		);

		this.gameObject.transform.Translate(trans);
	}

    void Update() {
        switch (state) {
            case eEnemyState.summoining: {
                // The invincibility and immobility windows are measured from the moment the enemy
                // appears, not from the start of the ring.
                if (Time.time >= summoiningTime) {
                    CreateShadow(data.shadow);
                    animator.Play("summon_appear");
                    AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxEnemySpawn),
                        1, UnityEngine.Random.Range(0.95f, 1.05f), 0);
                    state = eEnemyState.summoiningWait;
                    summoiningInvincibilityEndTime = Time.time + data.invincibilitySecondsAfterSummoining;
                    summoiningImmobilityEndTime = Time.time + data.immobilitySecondsAfterSummoining;
                }
                break;
            }
            case eEnemyState.summoiningWait: {
                // IsSummoining relies on the invincibility end time rather than on this state, so
                // the two windows can end in either order.
                if (Time.time >= summoiningImmobilityEndTime) {
                    SummoiningDone();
                }
                break;
            }
            case eEnemyState.inHordeSet: {
                HordeSetMovementUpdate();
                break;
            }
            case eEnemyState.outOfGate: {
                // let the movement happen
                break;
            }
            case eEnemyState.moving: {
                // Restarts the movement list from step 0 each time it finishes, so normal movement
                // loops.
                if (!currentMovement.IsMoving && data.movements != null) {
                    currentMovement.Move(data.movements, 0);
                }
                break;
            }
            case eEnemyState.idle: {
                break;
            }
            case eEnemyState.recoveringWithSpecialMove: {
                break;
            }
            case eEnemyState.recovering: {
                // Only plain recovering is timed here. recoveringWithSpecialMove waits for its
                // movement callback instead.
                if (Time.time >= hurtTimer) {
                    hurtTimer = 0;
                    state = eEnemyState.moving;
                    if (spriteRenderer != null) {
                        spriteRenderer.color = Color.white;
                    }
                }
                break;
            }
            case eEnemyState.dying: {
                // The object survives for recoverTimeAfterHit after the killing hit, then rolls
                // for loot and is destroyed.
                if (Time.time >= hurtTimer) {
                    // item drops here
                    if (data.lootDrop != null && UnityEngine.Random.Range(0, data.lootChance) == 0) {
                        string lootType = data.lootDrop[UnityEngine.Random.Range(0, data.lootDrop.Length)];
                        // An entry equal to the text "null" in lootDrop counts as a roll that
                        // drops nothing.
                        if (lootType != "null") {
                            Match.Instance.lootFactory.Create(lootType, Time.time + data.lootSeconds, (Vector2)this.transform.position);
                        }
                    }
                    // OnDestroy then removes the enemy from the factory and the horde set and
                    // destroys the shadow and weapon objects.
                    Destroy(this.gameObject, 0.00f);
                }
                break;
            }
        }
    }

    public void WeaponHit(Collider2D other) {
        // A recovering or dying enemy deals no weapon damage.
        if (other.gameObject.CompareTag("Player") && !IsHurt()) {
            Player player = other.gameObject.GetComponent<Player>();
            
            player.Hurt(data.weapon.damage, this.gameObject.name, false);
        }
    }

    public bool IsSummoining () {
        // summoiningInvincibilityEndTime stays 0 when the summoning was skipped, so that path
        // grants no invincibility.
        return state == eEnemyState.summoining || Time.time < summoiningInvincibilityEndTime;
    }

    public bool IsInvincible () {
        // An invincible movement step, such as an after-hit move flagged that way, protects the
        // enemy as well as summoning does.
        if (currentMovement != null && currentMovement.data != null && currentMovement.data.invincible) return true;
        return IsSummoining();
    }

    /// <summary>
    /// Returns true only when the hit is applied. Power-ups bypass invincibility but not IsHurt,
    /// and a hitPower of zero or less is ignored.
    /// </summary>
    public bool Hurt (eHurtType hurtType, float hitPower, bool hitSword) {
        if (hurtType != eHurtType.powerup && IsInvincible()) {
            return false;
        }

        if (IsHurt()) return false;
        if (hitPower <= 0) return false;

        // A hit before the summoning ends (by a power-up, or after the invincibility but before
        // the immobility ends) still ends it, so the horde set's counter comes down.
        if (state == eEnemyState.summoining || state == eEnemyState.summoiningWait) {
            SummoiningDone();
        }

        // For example, health 3 and hitPower 1 leave 2, and the enemy enters recovering until
        // hurtTimer.
        this.health -= hitPower;
        this.hurtTimer = Time.time + data.recoverTimeAfterHit;

        if (this.health <= 0) {
            Match.Instance.player.AddEnemiesKilled(1);
            state = eEnemyState.dying;

            if (OnEnemyKilled != null) {
                OnEnemyKilled(data, hurtType);
            }

            if (animator != null) {
                animator.SetTrigger("die");
            }

            if (data.killedAudioName != null) {
                AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClipByName(data.killedAudioName), 0.75f, UnityEngine.Random.Range(0.9f, 1.1f), 0.25f);
            }

            // Power-up, bullet and final-attack kills only show the plain points text. Other kills
            // raise the combo, and their points are doubled during final vengeance, so 100 becomes
            // 200.
            if (hurtType == eHurtType.powerup || hurtType == eHurtType.playerBullet || hurtType == eHurtType.finalAttackObject) {
                ComboTexts.Instance.CreatePointsText(this.gameObject.transform.position, data.points, ScoreType.Enemies);
            } else {
                Match.Instance.matchStats.IncCombo();
                int extraVengeanceMultiplier = 1;
                VengeanceMode vengeanceMode = MatchUI.Instance.vengeanceMode;
                if (vengeanceMode.IsVengeanceActive && vengeanceMode.IsVengeanceFinal) {
                    extraVengeanceMultiplier = 2;
                }
                pointsWhenDying = data.points * extraVengeanceMultiplier;
                Match.Instance.matchStats.IncComboScore(pointsWhenDying);
                ComboTexts.Instance.CreateComboText(this.gameObject.transform.position, Match.Instance.matchStats.combo, extraVengeanceMultiplier > 1);
            }

            ComboHitEffects.Instance.CreateHit(this.gameObject.transform.position, Match.Instance.matchStats.combo);
        } else {
            state = eEnemyState.recovering;
            if (animator != null) {
                animator.SetTrigger("hit");
            }
            if (data.hurtAudioName != null) {
                AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClipByName(data.hurtAudioName), 0.75f, UnityEngine.Random.Range(0.9f, 1.1f), 0.25f);
            }
            
        }
        
        // An after-hit movement replaces timed recovery. recoveringWithSpecialMove is not counted
        // by IsHurt, so the enemy can be hit again during that movement. When dying, the setter
        // drops the assignment below and the enemy stays dying.
        currentMovement.Stop();
        if (data.afterHitMovements != null) {
            if (this.health > 0 || data.forceAfterHitMovementsWhenDying) {
                currentMovement.Move(
                    data.afterHitMovements,
                    0, false, () => {
                        if (state != eEnemyState.dying) {
                            state = eEnemyState.moving;
                        }
                    }
                );
                state = eEnemyState.recoveringWithSpecialMove;
            }
        }

        // The weapon stays hidden until a later movement step turns it on through
        // MovementStepInitCallback.
        if (this.weaponGO != null) {
            this.weaponGO.SetActive(false);
        }

        return true;
    }

    /// <summary>
    /// Called when the ring phase ends. A type without a shadow gets none, and PositionShadow
    /// requires shadowGO to exist.
    /// </summary>
    public void CreateShadow (ShadowData _shadow) {
        if (_shadow == null) {
            return;
        }
        shadowGO = GameResources.Instance.InstantiateFromTexture(_shadow.textureName);
        PositionShadow(_shadow, gameObject.transform.position);
    }

    public void PositionShadow(ShadowData _shadow, Vector3 _pos) {
        float alpha = 1f;
        shadowGO.name = "Shadow";
        // Parenting makes the shadow follow the enemy, while its world z comes from the config
        // shadow distance instead of the enemy's z.
        shadowGO.transform.parent = gameObject.transform;
        shadowGO.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, alpha);
        shadowGO.transform.localScale = new Vector3(_shadow.scale.x, _shadow.scale.y, 1);
        shadowGO.transform.position = new Vector3(_pos.x + _shadow.offset.x, _pos.y + _shadow.offset.y, ConfigData.Instance.data.shadowCameraDistance);
    }
    /// <summary>
    /// Built once from the config on first use. When two types share a code, the last one iterated
    /// wins.
    /// </summary>
    public static Dictionary<char, string> enemyCodes = null;

    /// <summary>
    /// Logs an error and returns null for an unknown code.
    /// </summary>
    public static string getEnemyName(char _code) {

        // create map only once first time we call this
        if (enemyCodes == null) {
            enemyCodes = new Dictionary<char, string>();
            foreach (KeyValuePair<string, EnemyData> pair in ConfigData.Instance.data.enemyTypes) {
                var data = pair.Value;
                enemyCodes[data.code] = pair.Key;
            }
        }

        if (!enemyCodes.ContainsKey(_code)) {
            Debug.LogError("enemyCodes doesnt contain: " + _code);
            return null;
        }

        return enemyCodes[_code];
    }

    /// <summary>
    /// Falls back to the texture path when prefabName is null or the prefab instance comes back
    /// null. The local weaponGO hides the field until the assignment near the end.
    /// </summary>
    public EnemyWeapon CreateWeapon(EnemyWeaponData _data) {

        GameObject weaponGO = null;
        if (_data.prefabName != null) {
            weaponGO = GameResources.Instance.CreateInstanceByName(_data.prefabName);
        }
        if (weaponGO == null) {
            // weapons should no longer be created in deprecated way
            Debug.LogError("textureName no longer supported on enemy WEAPONS. Enemy type '"+this.name+"' weapon texture name '"+_data.textureName+"'");

            weaponGO = GameResources.Instance.InstantiateFromTexture(_data.textureName);
            weaponGO.gameObject.AddComponent<PolygonCollider2D>();
            SpriteRenderer renderer = weaponGO.GetComponent<SpriteRenderer>();
            if (renderer != null) renderer.sortingOrder = 100;
        }

        EnemyWeapon weapon = weaponGO.AddComponent<EnemyWeapon>();
        weapon.enemy = this;

        GameObject owner = this.gameObject;

        weaponGO.transform.localScale = new Vector3(_data.scale, _data.scale, _data.scale);
        weaponGO.transform.position = new Vector3(
            owner.transform.position.x + _data.offset.x,
            owner.transform.position.y + _data.offset.y,
            owner.transform.position.z + _data.offset.z
        );
        // Parented to the enemy so it moves and flips with it. It starts inactive until
        // SetMeleeWeapon turns it on.
        weaponGO.transform.parent = owner.transform;
        weaponGO.tag = "EnemySword";
        weaponGO.name = "Enemy Weapon";

        this.weaponGO = weaponGO;
        weaponGO.SetActive(false);
        return weapon;
    }

    /// <summary>
    /// recoveringWithSpecialMove is deliberately not counted, so after-hit movements do not block
    /// weapon hits.
    /// </summary>
    public bool IsHurt()
    {
        return (state == eEnemyState.recovering) || (state == eEnemyState.dying);
    }

    public void InitialMovement(MovementData[] _outOfGateMovements, float _angle) {
        // Update does nothing in outOfGate, so only the completion callback moves the enemy on to
        // moving.
        state = eEnemyState.outOfGate;
        currentMovement.Move(_outOfGateMovements,
            _angle, false, () => {
                // movement finished
                if (state != eEnemyState.dying) {
                    state = eEnemyState.moving;
                }
            }
        );
    }
}
