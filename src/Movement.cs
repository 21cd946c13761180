/*
 * Moves a transform one step at a time. Move stores the list and starts step 0. StartStep sets the
 * direction, fires the step's bullet and reports the step. Update moves the object and moves on to
 * the next step. Once no step is left, data is null, and the next Update stops and calls the
 * finished callback.
 */
using System;
using UnityEngine;

/// <summary>
/// Moves its object through a list of MovementData steps, kept inside the arena unless a step
/// allows leaving it. The list can loop; the finished callback always runs from Update, never
/// inside Move.
/// </summary>
public class Movement : MonoBehaviour {

	/// <summary>
	/// Shared by every instance. Reinit must run before any randomPosition step, or any Update that
	/// clamps to the arena, uses it.
	/// </summary>
	static PositionMinMax arenaLimits;

	public Action<MovementData> stepInitCallBack;
	public Player player;

	public MovementData data { get; private set; }
	public Vector2 movementVector { get; private set; }
	public bool IsMoving { get { return movements != null; } }

	private MovementData[] movements;
	private int step;
	private float angle;
	private bool loop;
	private Action onFinished;
	private float stepEndTime;
	private Vector2 target;

	/// <summary>
	/// Takes the limits of the arena of the match being set up.
	/// </summary>
	public static void Reinit() {
		arenaLimits = Match.Instance.arena.data.defaultArenaLimits;
	}

	public void Move(MovementData[] movements, float angle = 0f, bool loop = false, Action onFinished = null) {
		// A null list becomes empty, so StartStep(0) finds no step and the next Update finishes at
		// once.
		this.movements = movements != null ? movements : new MovementData[0];
		this.angle = angle;
		this.loop = loop;
		this.onFinished = onFinished;
		StartStep(0);
	}

	public void Stop() {
		movements = null;
		data = null;
		movementVector = Vector2.zero;
	}

	private void StartStep(int index) {
		// With loop set, running past the end wraps to step 0. An empty list never wraps, so it
		// still finishes.
		if (loop && index >= movements.Length && movements.Length > 0) {
			index = 0;
		}
		step = index;
		data = index < movements.Length ? movements[index] : null;
		if (data == null) {
			return;
		}
		stepEndTime = Time.time + data.seconds;
		Vector2 position = transform.position;
		if (data.type == "fixedDirection") {
			// Step angle plus Move's angle, in degrees: 90 plus 180 gives 270°, so the vector is
			// (0, -1).
			float radians = (data.angle + angle) * Mathf.Deg2Rad;
			movementVector = new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
		} else if (data.type == "towardsPlayer" && player != null) {
			movementVector = ((Vector2)player.transform.position - position).normalized;
		} else if (data.type == "randomPosition") {
			target = arenaLimits.GetRandomPosition();
			movementVector = (target - position).normalized;
		} else {
			// Also reached by a towardsPlayer step when no player is set.
			movementVector = Vector2.zero;
		}
		if (data.bullet != null) {
			Match.Instance.bulletFactory.Create(data.bullet, position);
		}
		if (stepInitCallBack != null) {
			stepInitCallBack(data);
		}
	}

	void Update() {
		if (movements == null) {
			return;
		}
		if (data == null) {
			Action finished = onFinished;
			// Stop runs before the callback, so a Move called from inside the callback starts
			// fresh and is not cleared.
			Stop();
			if (finished != null) {
				finished();
			}
			return;
		}
		Vector3 position = transform.position;
		float distance = data.speed * Time.deltaTime;
		Vector2 next = (Vector2)position + movementVector * distance;
		// Snaps to the target when it is within one frame's travel. Speed 5 and deltaTime 0.02
		// give 0.1, so a target 0.08 away is reached this frame.
		bool arrived = data.type == "randomPosition" && Vector2.Distance(position, target) <= distance;
		if (arrived) {
			next = target;
		}
		if (!data.canLeaveArena) {
			next = arenaLimits.KeepWithinLimits(next);
		}
		transform.position = new Vector3(next.x, next.y, position.z);
		if (arrived || (data.seconds > 0 && Time.time >= stepEndTime)) {
			StartStep(step + 1);
		}
	}
}
