using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the waves of the stage's current horde (a horde of hordes.bytes is a list of waves). A
/// wave ends when its gates are done and its enemies are gone, or when its time runs out; its
/// loot stages follow, then the next wave starts. After the last wave OnAllHordesCompleted lets
/// StageManager choose the next horde and start it.
/// </summary>
public class HordeManager {

	/// <summary>
	/// Fires as each wave ends, after its loot stages.
	/// </summary>
	public static Action OnHordeDestroyedOrHordeTimeCompleted;

	public Action<int, bool> OnNewHorde; // wave index, whether the wave text changes
	public Action<float> OnLootStageStart; // seconds
	public Action<float, float> OnLootStageUpdate; // seconds left, seconds total
	public Action<float, float> OnHordeTimePassing; // seconds left, seconds total
	public Action OnAllHordesCompleted;

	public string hordeName { get; private set; }
	public HordeData[] selectedHorde { get; private set; }
	public int hordeIndex { get; private set; }
	public HordeData data { get { return selectedHorde[hordeIndex]; } }
	public bool isCatchupWaves { get; private set; }
	public int catchupWavesIndex { get; private set; }
	public float hordeStartTime { get; private set; }
	public bool currentHordeStartedDuringPreviousHorde { get; private set; }
	public bool hasEnemies { get { return Match.Instance.enemyFactory.elements.Count > 0; } }

	private HordeData wave;
	private List<HordeSet> sets = new List<HordeSet>();
	private string savedHordeType;
	private bool waveStarted;
	private bool skip;

	/// <summary>
	/// Selects a horde; persistence data from a saved continue puts it back at the wave it was at.
	/// The wave starts with the next HordeUpdate.
	/// </summary>
	public void ForceHordeByName(string hordeName, HordePersistenceData persistenceData) {
		this.hordeName = hordeName;
		selectedHorde = ConfigData.Instance.GetHordeData(hordeName);
		hordeIndex = 0;
		isCatchupWaves = false;
		catchupWavesIndex = 0;
		savedHordeType = null;
		waveStarted = false;
		if (persistenceData != null) {
			hordeIndex = persistenceData.hordeIndex;
			savedHordeType = persistenceData.hordeTypeName;
			isCatchupWaves = persistenceData.isCatchupWaves;
			catchupWavesIndex = persistenceData.catchupWavesIndex;
		}
	}

	/// <summary>
	/// Starts the first wave of the horde just forced, as the match's next wave, with the given
	/// horde type or a random one.
	/// </summary>
	public void StartHorde(string hordeTypeName) {
		savedHordeType = hordeTypeName;
		Match.Instance.matchStats.IncNumWave();
		StartWave();
	}

	/// <summary>
	/// Stepped once per unpaused frame while the player is alive, from a new enumerator each life.
	/// A life starts by playing its wave again or, for characters that don't restart hordes after
	/// a hit, the next one.
	/// </summary>
	public IEnumerator HordeUpdate() {
		sets.Clear();
		if (waveStarted && !Match.Instance.player.data.restartHordeAfterHit) {
			NextWave();
		} else {
			StartWave();
		}
		while (wave != null) {
			float secondsLeft = hordeStartTime + wave.seconds - Time.time;
			if (wave.seconds > 0 && OnHordeTimePassing != null) {
				OnHordeTimePassing(Mathf.Max(secondsLeft, 0), wave.seconds);
			}
			foreach (HordeSet set in sets) {
				set.Update();
			}
			if (skip || (wave.seconds > 0 && secondsLeft <= 0) || (!wave.IsSpawning && !hasEnemies)) {
				skip = false;
				if (wave.loot != null) {
					foreach (LootStage stage in ConfigData.Instance.data.hordeLootTypes[wave.loot].loot) {
						// A stage lasts between seconds.min.x and seconds.max.x, or until its loot is gone.
						float seconds = UnityEngine.Random.Range(stage.seconds.min.x, stage.seconds.max.x);
						float endTime = Time.time + seconds;
						stage.CreateLoot(endTime, Match.Instance.arena);
						if (OnLootStageStart != null) OnLootStageStart(seconds);
						while (Time.time < endTime && Match.Instance.lootFactory.elements.Count > 0) {
							if (OnLootStageUpdate != null) OnLootStageUpdate(endTime - Time.time, seconds);
							yield return null;
						}
					}
				}
				if (OnHordeDestroyedOrHordeTimeCompleted != null) OnHordeDestroyedOrHordeTimeCompleted();
				currentHordeStartedDuringPreviousHorde = hasEnemies;
				NextWave();
			}
			yield return null;
		}
	}

	/// <summary>
	/// After a continue the wave is played again from its start, led in by its catch-up waves if it
	/// has any.
	/// </summary>
	public void SetCatchupWavesIfNecessary() {
		waveStarted = false;
		isCatchupWaves = data.catchupWaves != null && data.catchupWaves.Length > 0;
		catchupWavesIndex = 0;
	}

	/// <summary>
	/// Ends the running wave as if its time had run out.
	/// </summary>
	public void Skip() {
		skip = true;
	}

	public void Deinit() {
		wave = null;
		sets.Clear();
	}

	public HordePersistenceData GetPersistenceData() {
		HordePersistenceData persistenceData = new HordePersistenceData();
		persistenceData.hordeIndex = hordeIndex;
		persistenceData.hordeTypeName = data.latestHordeTypeName;
		persistenceData.isCatchupWaves = isCatchupWaves;
		persistenceData.catchupWavesIndex = catchupWavesIndex;
		return persistenceData;
	}

	/// <summary>
	/// The manager moves the formations of every wave started in this life, the final attacks'
	/// included.
	/// </summary>
	public void AddSet(HordeSet set) {
		if (!sets.Contains(set)) {
			sets.Add(set);
		}
	}

	private void StartWave() {
		wave = isCatchupWaves ? data.catchupWaves[catchupWavesIndex] : data;
		waveStarted = true;
		hordeStartTime = Time.time;
		wave.Init(this, isCatchupWaves ? null : savedHordeType, MatchUI.Instance.transform);
		if (!isCatchupWaves) {
			savedHordeType = null;
		}
		if (OnNewHorde != null) OnNewHorde(hordeIndex, !isCatchupWaves);
	}

	private void NextWave() {
		if (isCatchupWaves) {
			isCatchupWaves = ++catchupWavesIndex < data.catchupWaves.Length;
		} else if (hordeIndex + 1 < selectedHorde.Length) {
			hordeIndex++;
			Match.Instance.matchStats.IncNumWave();
		} else {
			wave = null;
			if (OnAllHordesCompleted != null) OnAllHordesCompleted();
			return;
		}
		StartWave();
	}
}
