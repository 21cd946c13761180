/*
 * Drives the player character during a match: its health, its attacks along a drawn node path,
 * getting hurt, losing a life and respawning. Health reads and writes go through a
 * DataAntiCheating wrapper. ExecutePath stores an attack enumerator that FixedUpdate steps once
 * per physics tick, and that enumerator steps its nested dash, slash and final-attack enumerators
 * in the same way. CollapseComboTexts and LiveLostCoroutine run under Unity's own scheduler;
 * IncWaitForScoreUpdate and DecWaitForScoreUpdate keep a counter that holds back the end of a lost
 * life until combo scores are in. Init must run before FixedUpdate does anything, and the static
 * Create builds the character with its custom swords, trails and rigidbody.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
	public GameObject leftArmPivot;

	public GameObject leftSwordPivot;
	public GameObject leftSword;
	public GameObject leftFinalSword;
	public SwordTrail leftSwordTrailTest;
	public TrailRenderer leftFinalSwordTrail;

	public GameObject rightArmPivot;

	public GameObject rightSwordPivot;
	public GameObject rightSword;
	public GameObject rightFinalSword;
	public SwordTrail rightSwordTrailTest;
	public TrailRenderer rightFinalSwordTrail;

	public Animator animator;

	/// <summary>
	/// Receives the new health and the change that produced it; Init reports the starting health
	/// with a change of 0.
	/// </summary>
	public Action<float, float> OnChangeHealth;
	public Action OnLiveLost;
	public Action OnLiveLostCompleted;
	public Action OnAllLivesLostForThisCharacter;

	public PlayerData data { get; private set; }
	public PlayerPowerUpsController powerUpsController { get; private set; }
	public PlayerSwordsController swordsController { get; private set; }
	public string latestHurtBy { get; private set; }
	public int numEnemiesKilled { get; private set; }

	/// <summary>
	/// Every read first calls CheckCheating and every write is wrapped in ModifyValue, both under
	/// the key "he", so the backing field _health is only changed through the wrapper.
	/// </summary>
	public float health {
		get
		{
			antiCheating.CheckCheating("he", true);
			return _health;
		}
		private set
		{
			antiCheating.ModifyValue("he", () => _health = value);
		}
	}
	/// <summary>
	/// Taken from the character store's "initialHealth" entry when one exists, otherwise from
	/// data.initialHealth.
	/// </summary>
	public float realInitialHealth { get; private set; }

	[HideInInspector]
	public bool IsLiveLost { get; private set; }
	/// <summary>
	/// True while an attack enumerator is stored; StopExecution, the teleport branch and the
	/// single-node move branch clear it.
	/// </summary>
	public bool isExecuting { get { return attackCoroutine != null; } }
	public bool inFinalAttack { get; private set; }

	[SerializeField] private Gradient blinkColors;

	private Arena arena;
	private float _health;
	private SpriteRenderer[] spriteRenderers;
	/// <summary>
	/// Seconds of grace after a hit. Hurt sets it to data.hurtTime and UpdateCamera lowers it by
	/// fixedDeltaTime each tick; while it is positive, Hurt does nothing and the camera shakes.
	/// </summary>
	private float hurtTimer;
	/// <summary>
	/// Spawn point used by both Init and RestartAfterHit.
	/// </summary>
	private Vector2 initPos;
	public bool invincible;

	private bool inited;

	private Vector3 cameraPos;
	private Vector3 desiredCameraPos;
	/// <summary>
	/// Count of combo totals still being collapsed. LiveLostCoroutine waits up to 5 seconds for it
	/// to return to zero.
	/// </summary>
	private int waitPotentialScoreUpdates;

	private DataAntiCheating antiCheating;

	/// <summary>
	/// While true, LateUpdate reapplies the latest sword angle after the Animator has run, so the
	/// pose set by the coroutines is not overwritten by animation.
	/// </summary>
	private bool mustLateUpdate;
	/// <summary>
	/// Not started with StartCoroutine. FixedUpdate advances it by hand, so dropping the reference
	/// is enough to stop it.
	/// </summary>
	private IEnumerator attackCoroutine;

	private float timeForNextCameraShake;

	void Awake()
	{
		// Created before anything reads health, because the health getter and HashGenerator depend
		// on it.
		antiCheating = new DataAntiCheating("Player", HashGenerator);
		antiCheating.CheckCheating("init", true);
		powerUpsController = gameObject.AddComponent<PlayerPowerUpsController>();
		swordsController = gameObject.AddComponent<PlayerSwordsController>();
	}

	/// <summary>
	/// Builds the string from the current health times 23; for example, health 3 gives "69".
	/// </summary>
	public string HashGenerator()
	{
		return (health * 23).ToString();
	}

	public void IncWaitForScoreUpdate()
	{
		waitPotentialScoreUpdates++;
	}

	public void DecWaitForScoreUpdate()
	{
		waitPotentialScoreUpdates--;
	}

	public void AddEnemiesKilled(int num)
	{
		numEnemiesKilled += num;
	}

	/// <summary>
	/// Resets per-match state and puts the character at the arena's start position. It needs
	/// MetaGame.Instance and Match.Instance.arena to be ready, and until it has run FixedUpdate
	/// returns at once.
	/// </summary>
	public void Init()
	{
		latestHurtBy = string.Empty;
		numEnemiesKilled = 0;

		data = MetaGame.Instance.currentCharacterData;
		arena = Match.Instance.arena;
		initPos = arena.data.playerInitPos;
		spriteRenderers = GetComponentsInChildren<SpriteRenderer>();

		gameObject.transform.position = new Vector3(initPos.x, initPos.y, transform.position.z);

		if (MetaGame.Instance.currentCharacterStore.ContainsKey("initialHealth")) {
			realInitialHealth = MetaGame.Instance.currentCharacterStore["initialHealth"].currentValue;
		} else {
			realInitialHealth = data.initialHealth;
		}

		health = realInitialHealth;
		if(OnChangeHealth != null) OnChangeHealth(health, 0);

		IsLiveLost = false;
		foreach (SpriteRenderer sprite in spriteRenderers) sprite.enabled = true;
		inited = true;

		animator.enabled = true;

		swordsController.NormalSword();
		animator.Play("Start1");
		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxSpinSwordSwish), 1f, 1f, 0.25f);
		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxBearSheathDouble), 1f, 1f, 1f);
	}

	/// <summary>
	/// No clamping: health 3 with amount -1 becomes 2, and listeners receive (2, -1).
	/// </summary>
	public void ChangeHealth(float amount)
	{
		health += amount;
		if(OnChangeHealth != null) OnChangeHealth(health, amount);
	}

	/// <summary>
	/// Does nothing when no attack is stored. Otherwise it ends both trails, drops the enumerator,
	/// starts collapsing the current combo, and returns the swords to normal with zero damage.
	/// </summary>
	private void StopExecution()
	{
		if(attackCoroutine == null) {
			return;
		}
		
		inFinalAttack = false;

		mustLateUpdate = false;

		// finishing sword trails
		leftSwordTrailTest.Finish(0, 0.15f, 0.25f);
		rightSwordTrailTest.Finish(0, 0.15f, 0.25f);

		// stopping coroutine
		if(attackCoroutine != null) {
			attackCoroutine = null;
		}

		StartCoroutine(CollapseComboTexts(Match.Instance.matchStats.comboScore, Match.Instance.matchStats.combo));
		

		swordsController.NormalSword();
		swordsController.SetDamage(0f, eHurtType.slash);
	}

	/// <summary>
	/// Converts the combo score into a total using the per-hit multiplier table. Combos beyond the
	/// table use its last entry: with a table of length 2 and combo 3, index 2 is out of range, so
	/// element 1 is used. A score of 100 with multiplier 1.5 adds 150.
	/// </summary>
	private IEnumerator CollapseComboTexts(int totalComboScore, int combo)
	{
		if(totalComboScore <= 0) {
			yield break;
		}

		IncWaitForScoreUpdate();
		yield return new WaitForSeconds(0.25f);

		ComboTexts.Instance.MoveAllComboTextsTo(Match.Instance.player.transform.position, 0);
		float totalComboMult = combo - 1 >= data.comboMultPerHit.Length ? data.comboMultPerHit[data.comboMultPerHit.Length - 1] : data.comboMultPerHit[combo - 1];
		int addPoints = (int)(totalComboScore * totalComboMult);
		ComboTexts.Instance.CreateComboTotalText(Match.Instance.player.transform.position, addPoints, ScoreType.Enemies);
		DecWaitForScoreUpdate();
	}

	/// <summary>
	/// Duration is distance divided by speed: distance 4 at speed 8 takes 0.5 seconds. Vector3.Lerp
	/// clamps progress above 1, so the last step lands exactly on endPosition.
	/// </summary>
	private IEnumerator LinearDashCoroutine(Vector2 startPosition, Vector2 endPosition, float currentSpeed)
	{
		if(startPosition == endPosition) {
			yield break;
		}

		float progressToNode = 0;
		float dashStartTime = Time.time;
		while(progressToNode < 1) {
			progressToNode = (Time.time - dashStartTime) / (Vector3.Distance(startPosition, endPosition) / currentSpeed);
			Vector3 targetPosition = Vector3.Lerp(startPosition, endPosition, progressToNode);
			gameObject.transform.position = targetPosition;
			yield return null;
		}
	}

	/// <summary>
	/// The iTween duration is distance / (speed * 0.5), twice the linear time: distance 4 at speed
	/// 8 takes 1 second with an ease-in. The loop waits until no tween remains on the object.
	/// </summary>
	private IEnumerator NonLinearDashCoroutine(Vector2 startPosition, Vector2 endPosition, float currentSpeed)
	{
		if(startPosition == endPosition) {
			yield break;
		}

        iTween.MoveTo(gameObject, iTween.Hash("x",endPosition.x, "y",endPosition.y, "time", Vector2.Distance(startPosition, endPosition)/(currentSpeed * 0.5f), "delay",0, "easetype",iTween.EaseType.easeInCubic));
        while(iTween.Count(gameObject) > 0)
        {
        	yield return null;
		}
	}

	/// <summary>
	/// Moves the player node by node through fixed-size steps with MovePosition. Speed ramps up to
	/// the target, then slows once the distance traveled passes totalPathLength minus
	/// data.slashDecelerationStart. The sword angle sweeps toward each segment's heading, and both
	/// trails are fed the distance traveled.
	/// </summary>
	private IEnumerator SlashCoroutine(List<Node> nodePath, bool linear)
	{
		float totalPathLength = 0f;
		for(int i = 1 ; i < nodePath.Count ; i++) {
			Node node = nodePath[i];
			totalPathLength += Vector2.Distance(nodePath[i - 1].pos, node.pos);
		}

		leftSwordTrailTest.Init(totalPathLength);
		rightSwordTrailTest.Init(totalPathLength);

		// At full speed each step moves speed * fixedDeltaTime * 100 = attackSpeed *
		// fixedDeltaTime units; for example, attackSpeed 20 with fixedDeltaTime 0.02 gives 0.4
		// units per step.
		float currentSpeed = MetaGame.Instance.currentCharacterStore["attackSpeed"].currentValue;
		float acceleration = currentSpeed * data.slashAcceleration / 100f;
		float deceleration = currentSpeed * data.slashDeceleration / 100f;
		float decelerationStart = totalPathLength - data.slashDecelerationStart;

		if(linear) {
			acceleration = 9999999;
			decelerationStart = -999999;
		}

		float desiredSpeed = currentSpeed / 100f;
		float speed = 0;
		float pathTraveled = 0;

		Node currentNode = nodePath[0];
		// Node 0 is where the dash ended, so the first segment runs from node 0 to node 1.
		int currentNodeIndex = 1;

		// Needs at least two nodes. The +90 turns the atan2 heading into the sword's angle frame.
		// The sword starts on the heading, 120 short of its lead, so the first segment sweeps in.
		float targetAngle = Mathf.Atan2(nodePath[1].pos.y - nodePath[0].pos.y, nodePath[1].pos.x - nodePath[0].pos.x) * Mathf.Rad2Deg + 90;
		float previousAngle = targetAngle;

		while(currentNodeIndex < nodePath.Count) {
			Node previousNode = currentNode;
			Vector3 nodeStartPos = previousNode.pos;
			currentNode = nodePath[currentNodeIndex];

			// Later segments sweep from wherever the sword currently points, not from the previous
			// target.
			if(currentNodeIndex != 1) {
				previousAngle = swordsController.latestAngle;
				targetAngle = Mathf.Atan2(currentNode.pos.y - previousNode.pos.y, currentNode.pos.x - previousNode.pos.x) * Mathf.Rad2Deg + 90;
			}
			targetAngle += 120;

			float thisStepStart = pathTraveled;
			float thisStepEnd = thisStepStart + Vector2.Distance(nodeStartPos, currentNode.pos);

			Vector3 moveDirection = (currentNode.pos - nodeStartPos).normalized;

			float anglePos = 0f;

			mustLateUpdate = true;

			while(true) {
				if(pathTraveled >= decelerationStart) {
					speed -= deceleration * Time.fixedDeltaTime;
					float minSpeed = desiredSpeed * data.slashDecelerationMinSpeed;
					if(speed < minSpeed) {
						speed = minSpeed;
					}
				} else {
					speed += acceleration * Time.fixedDeltaTime;
					speed = Mathf.Min(speed, desiredSpeed);
				}

				// LerpAngle clamps anglePos at 1, so the sweep reaches its target after 14 /
				// attackSpeed seconds of steps; attackSpeed 28 takes 0.5 s.
				anglePos += Time.fixedDeltaTime * currentSpeed/14;
				float newAngle = Mathf.LerpAngle(previousAngle, targetAngle, anglePos);
				swordsController.UpdateAngle(newAngle, newAngle + 120);

				float moveThisStep = speed * Time.fixedDeltaTime * 100f;

				// Snaps to the node when the remaining distance is within half a step. For
				// example, with an end at 10, 9.5 traveled and a step of 0.4, 9.9 >= 9.8, so the
				// player snaps and the real leftover distance is added to pathTraveled.
				if(pathTraveled + moveThisStep >= thisStepEnd - moveThisStep * 0.5f) {
					pathTraveled += Vector2.Distance(gameObject.transform.position, currentNode.pos);
					GetComponent<Rigidbody2D>().MovePosition(currentNode.pos);
					// Yields once after the snap so the physics move takes effect before the next
					// segment reads transform.position.
					yield return null;
					
					mustLateUpdate = false;

					break; // break while
				} else {
					// pathTraveled grows by the distance actually moved, so the trails and the
					// deceleration check stay in step with the position.
					Vector2 newPos = gameObject.transform.position + moveDirection * (moveThisStep);
					pathTraveled += Vector2.Distance(gameObject.transform.position, newPos);

					leftSwordTrailTest.PathTraveled(pathTraveled);
					rightSwordTrailTest.PathTraveled(pathTraveled);

					GetComponent<Rigidbody2D>().MovePosition(newPos);
					yield return null;
				}
			}

			currentNodeIndex++;
		}
		mustLateUpdate = false;
		leftSwordTrailTest.Finish(pathTraveled, 0.15f, 0.25f);
		rightSwordTrailTest.Finish(pathTraveled, 0.15f, 0.25f);
	}


	/// <summary>
	/// Runs the final attack. Each config array is indexed by min(level, length) - 1, so levels
	/// past the array reuse its last entry: level 4 with 3 entries uses index 2. Level 0 never gets
	/// here because AttackCoroutine stops first. Each exit path restores Time.timeScale to 1.
	/// </summary>
	private IEnumerator FinalAttackCoroutine(List<Node> nodePath)
	{
		int finalAttackLevel = MetaGame.Instance.currentCharacterStore["finalSwordSize"].currentLevel;

		int slowmotionLevel = Mathf.Min(finalAttackLevel, data.finalAttackSlowMotionSpeed.Length);
		Time.timeScale = data.finalAttackSlowMotionSpeed[slowmotionLevel - 1];

		if(data.finalAttackAudio != null) {
			AudioClip clip = GameResources.Instance.GetAudioClipByName(data.finalAttackAudio);
			AudioManager.Instance.PlaySound(clip, 1f, 1f, 0f);
		}

		if(data.finalAttackWaves != null) {
			int finalAttackWavesLevel = Mathf.Min(finalAttackLevel, data.finalAttackWaves.Length);
			string[] finalAttackPossibleWaves = data.finalAttackWaves[finalAttackWavesLevel - 1];
			string finalAttackWaveName = finalAttackPossibleWaves[UnityEngine.Random.Range(0, finalAttackPossibleWaves.Length)];
			HordeData finalAttackWave = ConfigData.Instance.data.attackWaves[finalAttackWaveName];

			// A wave with no horde types borrows them from its first catch-up wave before it is
			// initialised.
			if(finalAttackWave.possibleHordeTypes == null || finalAttackWave.possibleHordeTypes.Length == 0) {
				if(finalAttackWave.catchupWaves != null && finalAttackWave.catchupWaves.Length > 0) {
					finalAttackWave.possibleHordeTypes = finalAttackWave.catchupWaves[0].possibleHordeTypes;
				}
			}

			finalAttackWave.Init(Match.Instance.stageManager.hordeManager, null, null);
		}

		if(data.finalAttackBullets != null) {
			int finalAttackBulletsLevel = Mathf.Min(finalAttackLevel, data.finalAttackBullets.Length);
			string[] finalAttackBullets = data.finalAttackBullets[finalAttackBulletsLevel - 1];

			foreach(string type in finalAttackBullets) {
				Match.Instance.bulletFactory.Create(type, gameObject.transform.position);
			}

			// When there are bullets but no animation, the attack ends here.
			if(data.finalAttackAnimation == null) {
				Time.timeScale = 1;
				if(!data.finalAttackIncludesSheatSwords) {
					SheatSwords();
				}
				yield break;
			}
		} 

		if(data.finalAttackAnimation != null) {
			int finalAttackAnimationLevel = Mathf.Min(finalAttackLevel, data.finalAttackAnimation.Length);
			animator.Play(data.finalAttackAnimation[finalAttackAnimationLevel - 1]);

			// Waits one frame so the Animator has switched to the new state before normalizedTime
			// is read; otherwise the previous state's time could end the wait early.
			int startFrameCount = Time.frameCount;
			while(Time.frameCount == startFrameCount) {
				yield return null;
			}

			while(animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1) {
				yield return null;
			}

			Time.timeScale = 1;

			if(!data.finalAttackIncludesSheatSwords) {
				SheatSwords();
			}

			yield break;
		}


		// Spinning fallback, reached only when data.finalAttackAnimation is null and the bullets
		// branch did not stop the attack.
		animator.Play("FinalAttack1");
		Debug.Log("Sword spinning Final Attack");
		
		swordsController.SetDamage(1, eHurtType.slash);
		swordsController.FinalSword();

		Node currentNode = nodePath[nodePath.Count - 1];
		float targetAngle = swordsController.latestAngle;
		float finalAngle = targetAngle;

		// The direction comes from the last node's command: Right spins with a positive angle
		// speed, any other command spins the opposite way.
		float finalAngleSpeed = currentNode.command == Node.Command.Right ? data.finalAttackAngleSpeed : -data.finalAttackAngleSpeed;

		mustLateUpdate = true;
		// Spins one full turn. At 720 degrees per second and a fixedDeltaTime of 0.02, each step
		// adds 14.4 degrees, so the loop runs 25 steps.
		while(true) {
			targetAngle += finalAngleSpeed * Time.fixedDeltaTime;

			if(Mathf.Abs(targetAngle - finalAngle) >= 360) {
				targetAngle = finalAngle;
				break;
			} else {
				// Swords stay 180 degrees apart here, against 120 in the slash; LateUpdate picks
				// the same offset from inFinalAttack.
				swordsController.UpdateAngle(targetAngle, targetAngle + 180);
				yield return null;
			}
		}
		mustLateUpdate = false;
		Time.timeScale = 1;
		if(!data.finalAttackIncludesSheatSwords) {
			SheatSwords();
		}
	}

	void LateUpdate(){
		if(mustLateUpdate == true){
			swordsController.UpdateAngle(swordsController.latestAngle, swordsController.latestAngle + (inFinalAttack ? 180 : 120));
		}
	}

	/// <summary>
	/// A single-node path is a plain move: a teleport, or a dash followed by Idle1. A longer path
	/// dashes to node 0 at attackSpeed times slashVsPrecedingMovementRatio, slashes, then may run
	/// the final attack. Each nested enumerator gets one MoveNext per outer step, and its own
	/// yielded values are ignored.
	/// </summary>
	private IEnumerator AttackCoroutine(List<Node> nodePath)
	{
		swordsController.NormalSword();
		Match.Instance.matchStats.ResetComboCounter();
		
		mustLateUpdate = false;
		animator.enabled = true;

		float dashSpeed;
		if(nodePath.Count > 1) {
			animator.Play("UnsheatSwords1");
			swordsController.SetDamage(0f, eHurtType.slash);
			dashSpeed = MetaGame.Instance.currentCharacterStore["attackSpeed"].currentValue * data.slashVsPrecedingMovementRatio;

		} else {
			// teleport
			if(data.teleportDelay > 0) {
					animator.Play("Idle1");

					AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxTeleport), 1f, 1f, 0f);

					Vector3 teleportOffset = new Vector3(data.teleportOffset.x, data.teleportOffset.y, 0);
					GameObject goOut = GameResources.Instance.CreateInstance(GameResourceName.pfxTeleportOut);
					goOut.transform.position = gameObject.transform.position + teleportOffset;
					goOut.transform.localScale = new Vector3(data.teleportScale, data.teleportScale, data.teleportScale);
					goOut.transform.parent = Match.Instance.gameObject.transform;
					Destroy(goOut, 1.5f);

					float endTime = Time.time + data.teleportDelay;
					while(Time.time < endTime) {
						yield return null;
					}

					GameObject goIn = GameResources.Instance.CreateInstance(GameResourceName.pfxTeleportIn);
					goIn.transform.position = nodePath[0].pos + teleportOffset;
					goIn.transform.localScale = new Vector3(data.teleportScale, data.teleportScale, data.teleportScale);
					goIn.transform.parent = Match.Instance.gameObject.transform;
					Destroy(goIn, 1f);

					gameObject.transform.position = nodePath[0].pos;
					attackCoroutine = null;
					yield break;
			}
			
			animator.Play("Dash1");
			dashSpeed = MetaGame.Instance.currentCharacterStore["moveSpeed"].currentValue;
		}

		IEnumerator dashCoroutine;

		if(data.linearDash) {
			dashCoroutine = LinearDashCoroutine(gameObject.transform.position, nodePath[0].pos, dashSpeed);
		} else {
			dashCoroutine = NonLinearDashCoroutine(gameObject.transform.position, nodePath[0].pos, dashSpeed);
		}

		// Recorded before the dash so a one-node move that finishes at once still lasts at least
		// one frame.
		int startFrameCount = Time.frameCount;
		while(dashCoroutine.MoveNext()) {
			yield return null;
		}

		if(nodePath.Count == 1) {
			// wait at one frame at least to make sure the players dashes correctly with an animation
			while(Time.frameCount == startFrameCount) {
				yield return null;
			}
			attackCoroutine = null;
			animator.Play("Idle1");
			yield break;
		}

		animator.Play("Attack1");
		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxAttackStart), 1f, 1f, 0f);

		// Perform slash
		swordsController.NormalSword();

		swordsController.TrailsWidth(nodePath.Count - 1);
		swordsController.BeforeAttack();
		swordsController.SetDamage(data.slashDamage, eHurtType.slash);

		IEnumerator slashCoroutine = SlashCoroutine(nodePath, false);
		while(slashCoroutine.MoveNext()) {
			yield return null;
		}

		// The final attack is skipped when the path is short and the combo is low, or when the
		// final sword level is 0. With a minimum of 5 nodes and a combo of 3, a 4-node path at
		// combo 2 skips it, while a 4-node path at combo 3 goes on.
		if(((nodePath.Count < data.minNodesToActivateFinalAttack) && (Match.Instance.matchStats.combo < data.minComboToActivateFinalAttack)) || MetaGame.Instance.currentCharacterStore["finalSwordSize"].currentLevel == 0) {
			StopExecution();
			SheatSwords();
			yield break;
		}

		// Set before the final attack so LateUpdate uses the 180-degree offset while it runs.
		inFinalAttack = true;
		IEnumerator finalAttackCoroutine = FinalAttackCoroutine(nodePath);
		while(finalAttackCoroutine.MoveNext()) {
			yield return null;
		}

		inFinalAttack = false;
		StopExecution();
	}

	/// <summary>
	/// The integer Random.Range excludes its upper bound, so one of SheatSwords1 to SheatSwords3
	/// plays.
	/// </summary>
	private void SheatSwords()
	{
		animator.enabled = true;
		animator.Play("SheatSwords" + UnityEngine.Random.Range(1, 4));

		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxAttackEnd), 1f, 1f, 0f);
	}

	/// <summary>
	/// The camera is put back at (0,0,-10) on every tick unless it is shaking. A new random offset
	/// is picked at most every 0.02 s, and none while timeScale is 0.3 or lower.
	/// </summary>
	private void UpdateCamera()
	{
		cameraPos = new Vector3(0, 0, -10);
		
		if(hurtTimer > 0) {
			if(Time.time >= timeForNextCameraShake && Time.timeScale > 0.3f) {
				timeForNextCameraShake = Time.time + 0.02f;
				Camera.main.transform.position = new Vector3(cameraPos.x + UnityEngine.Random.Range(-data.screenShakeHorizontal, data.screenShakeHorizontal), cameraPos.y + UnityEngine.Random.Range(-data.screenShakeVertical, data.screenShakeVertical), cameraPos.z);
			}
			hurtTimer -= Time.fixedDeltaTime;
		} else {
			Camera.main.transform.position = cameraPos;
		}
	}

	void FixedUpdate()
	{
		if(!inited) {
			return;
		}

		if(attackCoroutine != null) {
			attackCoroutine.MoveNext();
		}

		UpdateCamera();
	}

	/// <summary>
	/// Stopping first collapses the running combo and resets the swords. The new enumerator only
	/// starts moving on the next FixedUpdate.
	/// </summary>
	public void ExecutePath(List<Node> nodePath)
	{
		StopExecution();
		attackCoroutine = AttackCoroutine(nodePath);
	}

	/// <summary>
	/// Ignored while invincible; otherwise it cancels the attack and plays the stumble animation.
	/// </summary>
	public void HaltMovement()
	{
		if(invincible || powerUpsController.HasPowerUp(PowerUpType.invincibility)) {
			return;
		}

		StopExecution();
		animator.Play("Stumble");
	}

	/// <summary>
	/// A hit counts only when no life is being lost and the grace timer has run out. Invincibility
	/// blocks the damage but still restarts the timer. Armor absorbs one hit and is removed. In the
	/// tutorial no health is taken, yet the life-lost sequence still runs.
	/// </summary>
	public void Hurt(float damage, string hurtBy, bool isBullet)
	{
		if(IsLiveLost) { // if player is dying, he can't get hurt!
			return;
		}

		if(hurtTimer <= 0) {
			if(!invincible && !powerUpsController.HasPowerUp(PowerUpType.invincibility)) {
				
				if(powerUpsController.HasPowerUp(PowerUpType.armor)) {

					powerUpsController.RemovePowerUp(PowerUpType.armor);
					AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxPowerUpShieldEnd), 1f, 1f, 0f);

				} else {
					if(!Match.Instance.IsTutorial) {
						ChangeHealth(-damage);
					}
					latestHurtBy = hurtBy;

					Match.Instance.matchStats.IncDeaths();
					// Drawing over enemies is blamed only for hits that are not from bullets.
					if(!isBullet && Match.Instance.playerController.GetCurrentExecutingPath().numDrawOverEnemies > 0) {
						Match.Instance.matchStats.IncDeathsBecauseOfDrawingOverEnemy();
					}

					StartCoroutine(LiveLostCoroutine());
				}
			}
			hurtTimer = data.hurtTime;
		}
	}

	/// <summary>
	/// Freezes time for 0.1 s, then ramps it back over 1.5 s. Both phases are measured in real time
	/// because scaled time stops at timeScale 0. It then waits for pending score updates and raises
	/// the completion events; the all-lives event fires only when health is 0 or less.
	/// </summary>
	private IEnumerator LiveLostCoroutine()
	{
		mustLateUpdate = false;
		IsLiveLost = true;
		powerUpsController.RemoveAllPowerUps();
		
		if(data.deathAnimations != null && data.deathAnimations.Length > 0) {
			animator.Play(data.deathAnimations[UnityEngine.Random.Range(0, data.deathAnimations.Length)]);
		}

		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxBearDie), 1f, 1f, 0f);
		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxEnemyTaunt), 1f, 1f, 1f);
		StopExecution();

		if(OnLiveLost != null) {
			OnLiveLost();
		}

		float pauseTimeScale = 0.0f;
        float pauseDuration = 0.1f;
        float pauseStartTime = Time.realtimeSinceStartup;
        Time.timeScale = pauseTimeScale;
        while (Time.realtimeSinceStartup - pauseStartTime < pauseDuration)
        {
            yield return null;
        }

        float speedUpDuration = 1.5f;
        float speedUpStartTime = Time.realtimeSinceStartup;
        // Halfway through the ramp, 0.75 s in, timeScale is 0.5. While the match is paused, time
        // stays at 0 and the loop keeps running past 1.5 s.
        while (Time.realtimeSinceStartup - speedUpStartTime < speedUpDuration || Match.Instance.pause)
        {
        	if(Match.Instance.pause == true) {
        		Time.timeScale = 0f;
        	} else {
            	Time.timeScale = Mathf.Lerp(pauseTimeScale, 1.0f, (Time.realtimeSinceStartup - speedUpStartTime) / speedUpDuration);
        	}
            yield return null;
        }
        Time.timeScale = 1f;

		// Uses scaled time, which runs normally here because timeScale was just set to 1.
		float timeOut = Time.time + 5;
		while(waitPotentialScoreUpdates > 0 && Time.time < timeOut) {
			yield return null;
		}

		if(Time.time >= timeOut) {
			Debug.LogError("timeout while waiting for potential score updates: " + waitPotentialScoreUpdates);
		}

		if(OnLiveLostCompleted != null) {
			OnLiveLostCompleted();
		}	

		if(health <= 0 && OnAllLivesLostForThisCharacter != null) {
			OnAllLivesLostForThisCharacter();
		}
	}

	/// <summary>
	/// Repeats Init's visual and position reset but leaves health and counters unchanged.
	/// </summary>
	public void RestartAfterHit()
	{
		animator.enabled = true;
		swordsController.NormalSword();
		animator.Play("Start1");
		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxSpinSwordSwish), 1f, 1f, 0.25f);
		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxBearSheathDouble), 1f, 1f, 1f);

		transform.position = new Vector3(initPos.x, initPos.y, transform.position.z);
		IsLiveLost = false;
		foreach (SpriteRenderer sprite in spriteRenderers) sprite.enabled = true;
	}

	/// <summary>
	/// Builds the character object from config, then fits it to its parent, sets the thief radius
	/// and applies any custom swords and trails. Create builds on this by adding a rigidbody.
	/// </summary>
	public static GameObject CreateCharacterGameObject(Transform parentTransform, string characterName, float extraScale = 1)
	{
		PlayerData data = ConfigData.Instance.GetCharacterData(characterName);

		GameObject go = GameResources.Instance.CreateInstanceByName(data.prefabName);
		SetTagAndScales(parentTransform, extraScale, data, go);
		SetThiefCollectRadious(go);
		SetCustomSwords(characterName, go);
		SetCustomTrails(characterName, go);

		return go;
	}

	private static void SetTagAndScales(Transform parentTransform, float extraScale, PlayerData data, GameObject go)
	{
		go.transform.parent = parentTransform;
		go.tag = "Player";
		go.name = "Player";
		go.transform.localScale = new Vector3(data.scale * extraScale, data.scale * extraScale, data.scale * extraScale);
		go.transform.localPosition = new Vector3(0, 0, 0);
	}

	/// <summary>
	/// Looks only at direct children and updates only the first one tagged "Thief".
	/// </summary>
	private static void SetThiefCollectRadious(GameObject go)
	{
		foreach(Transform child in go.transform) {
			if(child.gameObject.tag == "Thief") {
				CircleCollider2D collider = child.GetComponent<CircleCollider2D>();
				collider.radius = MetaGame.Instance.currentCharacterStore["thiefRadius"].currentValue;
				break;
			}
		}
	}

	/// <summary>
	/// A null item means no custom sword is chosen; an empty prefab name leaves the default swords.
	/// </summary>
	private static void SetCustomSwords(string characterName, GameObject go)
	{
		string customName = MetaGame.Instance.GetCharacterItem(characterName, CustomizeItemCategory.sword);
		if(customName != null) {
			CustomizeItemData customizeItemData = ConfigData.Instance.GetItemData(customName);
			if(customizeItemData.itemPrefab != string.Empty) {
				Player playerComponent = go.GetComponent<Player>();
				SetCustomSword(customizeItemData.itemPrefab, ref playerComponent.rightSword);
				SetCustomSword(customizeItemData.itemPrefab, ref playerComponent.leftSword);
			}
		}
	}

	/// <summary>
	/// The existing sword object stays in place, and only its SpriteRenderer and PolygonCollider2D
	/// take CopyFrom from a temporary instance. Swords without an enabled PolygonCollider2D are
	/// left as they are, and the temporary instance is always destroyed.
	/// </summary>
	private static void SetCustomSword(string prefabName, ref GameObject oldSword)
	{
		GameObject customSword = GameResources.Instance.CreateInstanceByName(prefabName);

		PolygonCollider2D sourceCollider = oldSword.GetComponent<PolygonCollider2D>();
		if(sourceCollider != null && sourceCollider.enabled) {
			oldSword.GetComponent<SpriteRenderer>().CopyFrom(customSword.GetComponent<SpriteRenderer>());
			oldSword.GetComponent<PolygonCollider2D>().CopyFrom(customSword.GetComponent<PolygonCollider2D>());
		}
		Destroy(customSword);
	}

	private static void SetCustomTrails(string characterName, GameObject go)
	{
		string customTrail = MetaGame.Instance.GetCharacterItem(characterName, CustomizeItemCategory.trail);
		if(customTrail != null) {
			CustomizeItemData customizeItemData = ConfigData.Instance.GetItemData(customTrail);
			Player playerComponent = go.GetComponent<Player>();
			SetTrailForSword(customizeItemData, ref playerComponent.leftSwordTrailTest);
			SetTrailForSword(customizeItemData, ref playerComponent.rightSwordTrailTest);
		}
	}

	/// <summary>
	/// The ref lets the Player field point at the new SwordTrail after the old trail object is
	/// destroyed. The replacement is parented without keeping its world position and starts
	/// inactive.
	/// </summary>
	private static void SetTrailForSword(CustomizeItemData customizeItemData, ref SwordTrail swordTrail)
	{
		GameObject goSwordTrail = GameResources.Instance.CreateInstanceByName(customizeItemData.itemPrefab);
		goSwordTrail.transform.SetParent(swordTrail.transform.parent, false);
		Destroy(swordTrail.gameObject);
		swordTrail = goSwordTrail.GetComponent<SwordTrail>();
		goSwordTrail.gameObject.SetActive(false);
	}

	/// <summary>
	/// Builds the current MetaGame character. The rigidbody is dynamic with no gravity and drag
	/// 100, so it stops quickly once MovePosition stops driving it; continuous collision detection
	/// is used for fast slashes.
	/// </summary>
	public static Player Create(Transform parentTransform)
	{
		string characterName = MetaGame.Instance.character;
		PlayerData data = ConfigData.Instance.GetCharacterData(characterName);

		GameObject go = CreateCharacterGameObject(parentTransform, characterName);
		Player player = go.GetComponent<Player>();
		player.data = data;

		Rigidbody2D bodyComponent = go.AddComponent<Rigidbody2D>();
		bodyComponent.isKinematic = false;
		bodyComponent.gravityScale = 0;
		bodyComponent.mass = 1;
		bodyComponent.drag = 100;
		bodyComponent.collisionDetectionMode = CollisionDetectionMode2D.Continuous;

		return player;
	}

	/// <summary>
	/// Tints every sprite with the gradient colour at t; NoBlink turns them back to white.
	/// </summary>
	public void Blink(float t)
	{
		Color color = blinkColors.Evaluate(t);

		foreach(SpriteRenderer sprite in spriteRenderers) {
			sprite.color = color;
		}
	}

	public void NoBlink()
	{
		foreach(SpriteRenderer sprite in spriteRenderers) {
			sprite.color = Color.white;
		}
	}
}
