/*
 * Lets the player draw paths with the mouse and queues them for the player to walk, using a ring
 * of path recorders. currentPathRecorderIndex is the slot being drawn into, and
 * currentExecutingIndex follows behind it; when the two are equal, nothing is queued. Update
 * drives both sides each frame: mouse input starts and stops recording, and when nothing is
 * executing the next finished path is handed to the player. Recording can lower the time scale and
 * plays draw and slow-time sounds on two managed audio sources, which are taken in the constructor
 * and released in Deinit. UpdatePlayerData needs the match's player and subscribes to its life
 * loss, and Reset clears every slot when a life is lost.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerController {
	
	public System.Action OnStartRecording;
	public System.Action OnStopRecording;

	public bool isRecording { get; private set; }

	private int currentPathRecorderIndex = 0;
	private int currentExecutingIndex = 0;
	private GameObject pathRecordersGO;
	private PlayerCursor playerCursor;
	private AudioSource pathAudioSource;
	private AudioSource slowTimeAudioSource;
	private float slowMoStartTime;

	private float lastDrawnTime;
	
	public bool isExecuting { get; private set; }
	private bool forceDash;
	private List<PathRecorder> pathRecorder = new List<PathRecorder>();

	private Transform parentTransform;
	public PlayerController(Transform parentTransform, int numPathRecorders) {
		this.parentTransform = parentTransform;
		// The recorders live under one child object, so Deinit can destroy them all at once.
		pathRecordersGO = new GameObject("Path Recorders");
		pathRecordersGO.transform.parent = parentTransform;
		for (int i = 0; i < 5; i++) {
			GameObject aux = new GameObject("Path Recorder " + i);
			aux.transform.parent = pathRecordersGO.transform;
			PathRecorder newPathRecorder = aux.AddComponent<PathRecorder>();
			newPathRecorder.Init();
			pathRecorder.Add(newPathRecorder);
		}
		this.pathAudioSource = AudioManager.Instance.GetManagedAudioSource();
		this.slowTimeAudioSource = AudioManager.Instance.GetManagedAudioSource();
	}

	private Player player {
		get {
			return Match.Instance.player;
		}
	}

	public void UpdatePlayerData() {
		// A life loss triggers Reset, which drops every queued path; Deinit removes this handler
		// again.
		player.OnLiveLost += OnLiveLost;
		// Calling this again replaces the old cursor instead of adding a second one.
		if (this.playerCursor != null) {
			MonoBehaviour.Destroy(this.playerCursor.gameObject);
		}
		
		GameObject go = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Prefabs/Player/BearGhost"));
		this.playerCursor = go.GetComponent<PlayerCursor>();
		
		this.playerCursor.trail.minWidth = player.data.pathBrushMinWidth;
		this.playerCursor.trail.maxWidth = player.data.pathBrushMaxWidth;
		
		go.transform.parent = parentTransform;
		float scale = player.data.pathBrushScale * player.data.scale;
		go.transform.localScale = new Vector2(scale, scale);

		// The arms scale with brush scale and store sword size; for example, brush scale 1 and
		// sword size 2 give 1.7 × 1 × 2 = 3.4.
		float swordSize = 1.7f * player.data.pathBrushScale * MetaGame.Instance.currentCharacterStore["swordSize"].currentValue;
		this.playerCursor.leftArmPivot.transform.localScale = new Vector2(swordSize, swordSize);
		this.playerCursor.rightArmPivot.transform.localScale = new Vector2(swordSize, swordSize);

		this.playerCursor.leftArmPivot.SetActive(!player.data.hideCursorLeftArm);
		this.playerCursor.rightArmPivot.SetActive(!player.data.hideCursorRightArm);
		// The cursor starts hidden.
		go.SetActive(false);
	}
	
	public void Deinit() {
		player.OnLiveLost -= OnLiveLost;
		MonoBehaviour.Destroy(this.pathRecordersGO);
		if (this.pathAudioSource != null) {
			AudioManager.Instance.RemoveManagedAudioSource(this.pathAudioSource);
		}
		if (this.slowTimeAudioSource != null) {
			AudioManager.Instance.RemoveManagedAudioSource(this.slowTimeAudioSource);
		}
	}

	public void StopAndResetCurrentPath () {
		if (isRecording) {
			// Stopping puts back the time scale, the sounds and the stop event; the dropped path's
			// recorder is then the one written next.
			StopRecording();
			// Steps the index back one slot with wrap-around; with 5 recorders, index 0 becomes (0
			// + 5 - 1) % 5 = 4.
			currentPathRecorderIndex = (currentPathRecorderIndex + pathRecorder.Count - 1) % pathRecorder.Count;
		}
		// When not recording, this clears the slot that would be drawn next.
		pathRecorder[currentPathRecorderIndex].ResetPath();
		isRecording = false;
	}
	
	public void Update () {

		if (isRecording) {
			// forceDash ends the first recording on the frame after the press, so a
			// dash-immediately tap becomes its own short path.
			if (Input.GetMouseButtonUp(0) || forceDash) {

				CheckTapToRunInterruptsCachedPaths();
				StopRecording();
				forceDash = false;

				// If the button is still held after a forced dash, drawing goes on in the next
				// slot.
				if (!Input.GetMouseButtonUp(0)) {
					StartRecording();
				}
			} else {
				// A non-zero distance this frame counts as movement and refreshes lastDrawnTime.
				float lastDrawnDistance = Mathf.Clamp01(pathRecorder[currentPathRecorderIndex].LastDrawnDistance);
				if (lastDrawnDistance != 0) {
					lastDrawnTime = Time.unscaledTime;
				}
				// if no movement doesnt play sound
				AudioManager.Instance.SetManagedAudioSourceVolume(pathAudioSource, (1- Mathf.Clamp01(Time.unscaledTime - lastDrawnTime)) * 0.15f);
			}
		} else if (Input.GetMouseButtonDown(0)) {

			// The immediate dash applies only while no path is executing.
			if (!isExecuting && player.data.dashImmediately) {
				forceDash = true;
				AudioManager.Instance.PlaySound(
					GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxBearDash),
					0.25f);
			}
			
			StartRecording();
		}
		
		// Once the player finishes a path, its slot is freed; the next path starts on a later
		// frame through ExecuteNextPath.
		if (isExecuting) {
			if (!player.isExecuting) {
				StopExecutingCurrentPath();
			}
		} else {
			ExecuteNextPath();
		}
	}

	private void Reset() {
		// This runs while isRecording may still be true, so the time scale, the sounds and the
		// stop event are restored before the flags and the indices are cleared.
		StopRecording();
		this.isExecuting = false;
		this.isRecording = false;
		foreach(PathRecorder pr in pathRecorder) {
			pr.ResetPath();
		}
		currentPathRecorderIndex = 0;
		currentExecutingIndex = 0;
	}
	
	private void StartRecording () {
		// Recording into the slot being executed would overwrite the path the player is walking.
		if (this.isExecuting && currentPathRecorderIndex == currentExecutingIndex) return;

		bool tooCloseAlert = false;
		// The too-close alert is on only for waves below the configured maximum.
		if (Match.Instance.matchStats.numWave < ConfigData.Instance.data.tooCloseAlertMaxWave) {
			tooCloseAlert = true;
		}
		
		pathRecorder[currentPathRecorderIndex].StartRecording(playerCursor, tooCloseAlert);
		this.isRecording = true;
		// The time scale is changed only for a non-1 draw speed, and StopRecording puts it back to
		// 1 under the same test.
		if (player.data.attackDrawSpeed != 1.0f) {
			Time.timeScale = player.data.attackDrawSpeed;
		}
		if (OnStartRecording != null) {
			OnStartRecording();
		}
		if (player.data.attackDrawSpeed != 1.0f || player.powerUpsController.HasPowerUp(PowerUpType.slowMotion)) {
			// StopRecording reads this to play the speed-up sound only after at least 0.25
			// unscaled seconds.
			slowMoStartTime = Time.unscaledTime;
			// changed because crash when too many audio sources are activated
			if (slowTimeAudioSource != null && slowTimeAudioSource.isPlaying) {
				slowTimeAudioSource.Stop();
			}
			AudioManager.Instance.PlaySoundWithSource(slowTimeAudioSource,
			                                                              GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxPowerUpSlowTimeSlowDown),
			                                                              1, 1, 0.25f);
		}
		AudioManager.Instance.PlaySoundWithSource(pathAudioSource, 
		                                                              GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxDrawPath),
		                                                              0.25f, 1, 0, true);
	}
	
	private void StopRecording () {
		// The guard makes repeat calls harmless, such as the one from Reset.
		if (!isRecording) return;
		
		pathRecorder[currentPathRecorderIndex].StopRecording();
		// Finishing a path moves recording to the next slot; with 5 recorders, slot 4 wraps to 0.
		if(++currentPathRecorderIndex >= pathRecorder.Count) currentPathRecorderIndex = 0;
		
		this.isRecording = false;
		if (OnStopRecording != null) {
			OnStopRecording();
		}
		if (player.data.attackDrawSpeed != 1.0f) {
			Time.timeScale = 1.0f;
		}
		if (slowTimeAudioSource != null && slowTimeAudioSource.isPlaying) {
			slowTimeAudioSource.Stop();
			//only play sound if was enough time
			if (Time.unscaledTime - slowMoStartTime >= 0.25f) {
				AudioManager.Instance.PlaySoundWithSource(slowTimeAudioSource, 
				                                                              GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxPowerUpSlowTimeSpeedUp));
			}
		}
		pathAudioSource.Stop();
	}

	private void CheckTapToRunInterruptsCachedPaths() {
		if (player.data.tapToRunInterruptsCachedPaths) {
			List<Node> path = pathRecorder[currentPathRecorderIndex].GetPath();
			// A single-node path, as from a tap, drops every other queued path and runs at once.
			if (path.Count == 1) {
				ForcePathExecution(path, currentPathRecorderIndex);
			}
		}
    }
	
	public PathRecorder GetCurrentExecutingPath () {
		// This returns the slot at the executing index even when nothing is executing.
		return pathRecorder[currentExecutingIndex];
	}
	
	private void StopExecutingCurrentPath () {
		if (!isExecuting) return;
		
		isExecuting = false;
		// The walked path is cleared so the slot can be recorded into again.
		pathRecorder[currentExecutingIndex].ResetPath();
		if(++currentExecutingIndex >= pathRecorder.Count) currentExecutingIndex = 0;
	}
	
	private bool ExecuteNextPath () {
		// Equal indices mean the executing side has caught up with the slot being drawn.
		if (currentExecutingIndex == currentPathRecorderIndex) return false;
		
		List<Node> path = pathRecorder[currentExecutingIndex].GetPath();
		// A null path counts as nothing to run.
		if (path != null) {
			player.ExecutePath(path);
			isExecuting = true;
			return true;
		}
		return false;
	}

	private void OnLiveLost() {
		Reset();
	}

	private void ForcePathExecution(List<Node> forcedPath, int index) {
		for (int i = 0; i < pathRecorder.Count; i++) {
			if(i != index) {
				PathRecorder pr = pathRecorder[i];
				pr.ResetPath();
			}
		}
		player.ExecutePath(forcedPath);
		isExecuting = true;
		// Update's StopRecording then moves the recording index past this slot, so the two indices
		// differ again.
		currentExecutingIndex = index;
    }
}
