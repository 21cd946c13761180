/*
 * Reports a player's highest wave to a per-stage leaderboard and opens leaderboard screens. Awake
 * builds the list that pairs each stage key with its Google and Game Center IDs. OnCompletedMatch
 * turns a stage name into a StageGroup, turns that into a key, and submits the capped wave through
 * Social.ReportScore, but only for an authenticated user. OnScoreSubmitted only logs the outcome.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialMatchController : MonoBehaviour
{
	class LeaderboardMap
	{
		public EnumLeaderboardMapKeyString eKeyString;

		public string LeaderboardID
		{
			get
			{
                // Android uses the Google ID. Every other platform, iOS included, uses the Game
                // Center ID.
                return Application.platform == RuntimePlatform.Android ? sGoogleLeaderboardID : sGameCenterLeaderboardID;
			}
		}

		public string sGoogleLeaderboardID;
		public string sGameCenterLeaderboardID;

		public LeaderboardMap(EnumLeaderboardMapKeyString KeyString, string GoogleLeaderboardID, string GameCenterLeaderboardID)
		{
			eKeyString = KeyString;
			sGoogleLeaderboardID = GoogleLeaderboardID;
            sGameCenterLeaderboardID = GameCenterLeaderboardID;
		}
	};

	public enum EnumLeaderboardMapKeyString
	{
		HighestWaveGrowlieGrove,        // main stage
		HighestWaveSpookyThicket,       // scary stage
		HighestWaveKrakenBog,           // swamp stage
		HighestWaveCrystalCave,         // lavacave stage
		HighestWaveWinterWood           // snow
	}

	List<LeaderboardMap> leaderboardMaps;

	/// <summary>
	/// Submitted waves are capped. A highest wave of 95 is reported as 80.
	/// </summary>
	private const int leaderboardCap = 80;

	// Use this for initialization
	void Awake()
	{
		leaderboardMaps = new List<LeaderboardMap>();
		leaderboardMaps.Add(new LeaderboardMap(EnumLeaderboardMapKeyString.HighestWaveGrowlieGrove, "LEADERBOARD_ID_GROWLIE_GROVE", "LEADERBOARD_ID_GROWLIE_GROVE"));
		leaderboardMaps.Add(new LeaderboardMap(EnumLeaderboardMapKeyString.HighestWaveSpookyThicket, "LEADERBOARD_ID_SPOOKY_THICKET", "LEADERBOARD_ID_SPOOKY_THICKET"));
		leaderboardMaps.Add(new LeaderboardMap(EnumLeaderboardMapKeyString.HighestWaveKrakenBog, "LEADERBOARD_ID_KRAKEN_BOG", "LEADERBOARD_ID_KRAKEN_BOG"));
		leaderboardMaps.Add(new LeaderboardMap(EnumLeaderboardMapKeyString.HighestWaveCrystalCave, "LEADERBOARD_ID_CRYSTAL_CAVE", "LEADERBOARD_ID_CRYSTAL_CAVE"));
		leaderboardMaps.Add(new LeaderboardMap(EnumLeaderboardMapKeyString.HighestWaveWinterWood, "LEADERBOARD_ID_WINTER_WOOD", "LEADERBOARD_ID_WINTER_WOOD"));
	}

	public void ShowSpecificLeaderboardFor(EnumLeaderboardMapKeyString eStringToLookFor)
	{
		LeaderboardMap map = FindLeaderboardMapFor(eStringToLookFor);

        // Android opens the specific board. iPhone shows nothing. Other platforms open the generic
        // leaderboard screen, with no board chosen.
        if (Application.platform == RuntimePlatform.Android)
        {
            var playGamesPlatform = ((GooglePlayGames.PlayGamesPlatform)Social.Active);
            playGamesPlatform.ShowLeaderboardUI(map.sGoogleLeaderboardID);
        }
        else if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            Social.Active.ShowLeaderboardUI();
        }
	}

	public void OnCompletedMatch(string stage, int highestWave)
	{		
		int waveCap = Mathf.Min(highestWave, leaderboardCap);

		EnumLeaderboardMapKeyString eStringToLookFor = EnumLeaderboardMapKeyString.HighestWaveGrowlieGrove;		
		// Groups without a leaderboard, such as tutorial, special or none, are logged as errors,
		// and nothing is reported for them.
		switch (StageManager.GetStageGroupByName(stage))
		{
		case StageManager.StageGroup.main:
			eStringToLookFor = EnumLeaderboardMapKeyString.HighestWaveGrowlieGrove;
			break;
		case StageManager.StageGroup.spookyStage:
			eStringToLookFor = EnumLeaderboardMapKeyString.HighestWaveSpookyThicket;
			break;
		case StageManager.StageGroup.swampStage:
			eStringToLookFor = EnumLeaderboardMapKeyString.HighestWaveKrakenBog;
			break;
		case StageManager.StageGroup.crystalCave:
			eStringToLookFor = EnumLeaderboardMapKeyString.HighestWaveCrystalCave;
			break;
		case StageManager.StageGroup.snowyStage:
			eStringToLookFor = EnumLeaderboardMapKeyString.HighestWaveWinterWood;
			break;
		default:
			Debug.LogError("OnCompletedMatch Unknown stage: " + stage);
			return;
		}

		LeaderboardMap map = FindLeaderboardMapFor(eStringToLookFor);
		if (map != null)
		{
            // Unauthenticated users are skipped quietly, with no error logged.
            if (!Social.localUser.authenticated) return;
			Social.ReportScore(waveCap, map.LeaderboardID, OnScoreSubmitted);
		}
	}
	
	void OnScoreSubmitted(bool isSuccess)
	{
		if (isSuccess)
		{
			Debug.Log("submitted score successfully");
		}
		else
		{
			Debug.Log("could not submit score");
		}
	}

	LeaderboardMap FindLeaderboardMapFor(EnumLeaderboardMapKeyString eStringToLookFor)
	{
		// A linear search that returns the first entry with the key, or null when no entry has it.
		foreach (LeaderboardMap map in leaderboardMaps)
		{
			if (map.eKeyString == eStringToLookFor)
			{
				return map;
			}
		}

		return null;
	}

	public bool IsLeaderboardAvailableFor(EnumLeaderboardMapKeyString eStringToLookFor)
	{
		return FindLeaderboardMapFor(eStringToLookFor) != null;
	}
}
