using UnityEngine;

/// <summary>
/// One wave: a horde of hordes.bytes is a list of them, and attack_waves.bytes holds the waves the
/// final attacks start.
/// </summary>
public class HordeData {
	public string[] possibleHordeTypes;
	/// <summary>
	/// Easier waves played before this one when the match continues while it runs.
	/// </summary>
	public HordeData[] catchupWaves;
	/// <summary>
	/// Time limit; 0 means the wave lasts until its enemies are gone.
	/// </summary>
	public float seconds;
	public HordePowerUp[] powerUps;
	/// <summary>
	/// A horde_loot_types key whose loot stages close the wave, or null.
	/// </summary>
	public string loot;
	/// <summary>
	/// Resources path of a hint screen shown over the match while the wave runs, or null.
	/// </summary>
	public string hintScreen;

	public string latestHordeTypeName;
	private HordeType latestHordeType;

	/// <summary>
	/// True while a gate of the started horde type has enemies left to spawn.
	/// </summary>
	public bool IsSpawning {
		get {
			if (latestHordeType.gates != null) {
				foreach (HordeGate gate in latestHordeType.gates.Values) {
					if (gate.IsActive) return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Starts the wave with the given horde type, or a random one of possibleHordeTypes when it is
	/// null: its gates spawn on their schedule, its sets appear at once and the manager moves
	/// them, its power-ups drop later. The hint screen goes under hintParent when one is given.
	/// </summary>
	public void Init(HordeManager manager, string hordeTypeName, Transform hintParent) {
		latestHordeTypeName = hordeTypeName != null ? hordeTypeName : possibleHordeTypes[Random.Range(0, possibleHordeTypes.Length)];
		latestHordeType = ConfigData.Instance.data.hordeTypes[latestHordeTypeName];
		if (latestHordeType.gates != null) {
			foreach (var gate in latestHordeType.gates) {
				gate.Value.Init(gate.Key);
			}
		}
		if (latestHordeType.sets != null) {
			foreach (HordeSet set in latestHordeType.sets) {
				set.Spawn();
				manager.AddSet(set);
			}
		}
		if (powerUps != null) {
			foreach (HordePowerUp powerUp in powerUps) {
				powerUp.Init();
			}
		}
		if (hintParent != null && hintScreen != null) {
			UIManager.Instance.InstantiateAsChildOf(hintScreen, hintParent);
		}
	}
}
