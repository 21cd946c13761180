using UnityEngine;

/// <summary>
/// Vengeance is invincibility once the match has used a continue; it is final when no continue
/// is left, and final vengeance doubles the points of kills.
/// </summary>
public class VengeanceMode : MonoBehaviour {

	public bool IsVengeanceActive {
		get {
			MatchStats matchStats = Match.Instance.matchStats;
			return matchStats.numContinuesLeft < matchStats.numContinuesTotal
				&& Match.Instance.player.powerUpsController.HasPowerUp(PowerUpType.invincibility);
		}
	}

	public bool IsVengeanceFinal {
		get { return Match.Instance.matchStats.numContinuesLeft == 0; }
	}
}
