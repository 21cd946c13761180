/*
 * Tracks one match's score, combo, wave, deaths, continues and used characters, and works out the
 * coins it earns. Values that have to survive a continue live in MatchStatesPersistenceData, which
 * InitStats can replace whole with saved data. Score, wave, combo, longest combo and continues
 * left are written through antiCheating.ModifyValue and checked on reads, with HashGenerator
 * building the hash from them. InitStats has to run before AddScore, because it fills the
 * score-by-type keys that AddScore adds to.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Only these fields carry over to a continued match; combo, comboScore, coins and the per-wave
/// counters start from zero.
/// </summary>
public class MatchStatesPersistenceData {
	public Dictionary<string, int> scoreByType = new Dictionary<string, int>();	
	public string stage;	
	public int score;
	public int longestCombo;
	public int numWave;
	public int numDeathsBecauseOfDrawingOverEnemy;	
	
	public int numContinuesTotal;
	public int numContinuesLeft;
	public List<string> usedCharacters = new List<string>();
	public bool isQuestDailyBonusGame;
}

public class MatchStats  {
	
	MatchStatesPersistenceData persistenceData = new MatchStatesPersistenceData();
	
	public static Action<int, int> OnChangeScore; // score, pointsAdded
	public static Action<int> OnComboIncrease; // combo
	public static Action<int> OnNumWaveIncrease; // numWave
	
	public int _combo;	
	public bool adOffered;

	DataAntiCheating antiCheating;
	
	public MatchStats() {
		antiCheating = new DataAntiCheating("MS", HashGenerator);
		antiCheating.CheckCheating("init", true);
		// Capped by unlocked characters minus one; with a config maximum of 3 and 2 characters
		// unlocked, the match gets 1 continue.
		persistenceData.numContinuesTotal = Mathf.Min(ConfigData.Instance.data.maxNumContinues,MetaGame.Instance.numUnlockedCharacters-1);
		numContinuesLeft = persistenceData.numContinuesTotal;
	}
	
	/// <summary>
	/// Reads call CheckCheating and writes run inside ModifyValue under the key "co"; score,
	/// numWave and numContinuesLeft follow the same pattern with their own keys.
	/// </summary>
	public int combo { 
		get {
			antiCheating.CheckCheating("co", true);
			return _combo; 
		}
		private set {
			antiCheating.ModifyValue("co", delegate() {
				_combo = value;
			});
		}
	}
	public int comboScore { get; private set; }
	public int coins { get; private set; }	
	
	/// <summary>
	/// Both are reset to 0 by IncNumWave.
	/// </summary>
	public int numDeathsBecauseOfDrawingOverEnemyThisWave {get; set;}
	public int numDeathsOnThisWave { get; set;}
	
	public int numWave {
		get {
			antiCheating.CheckCheating("nw", true);
			return persistenceData.numWave;
		}
		private set {
			antiCheating.ModifyValue("nw", delegate() {
				persistenceData.numWave = value;
			});
		}
	}		
	public int numDeathsBecauseOfDrawingOverEnemy {
		get { 
			return persistenceData.numDeathsBecauseOfDrawingOverEnemy; 
		}		
	}
	
	public int score {
		get {
			antiCheating.CheckCheating("sc", true);
			return persistenceData.score;
		}
		private set {
			antiCheating.ModifyValue("sc", delegate() {
				persistenceData.score = value;
			});
		}
	}
	


	public int longestCombo { 
		get {
			return persistenceData.longestCombo; 
		}
	}
	
	public int numContinuesLeft {
		get {
			antiCheating.CheckCheating("conl", true);
			return persistenceData.numContinuesLeft;
		}
		private set {
			antiCheating.ModifyValue("conl", delegate() {
				persistenceData.numContinuesLeft = value;
			});
		}
	}
	public int numContinuesTotal {
		get {
			return persistenceData.numContinuesTotal;
		}
	}
	
	public string stage {
		get { return persistenceData.stage; }
	}
	
	public bool isQuestDailyBonusGame {
		get { return persistenceData.isQuestDailyBonusGame; }
		set { persistenceData.isQuestDailyBonusGame = value; }
	}
	
	
	// this methods exist because if the integers were public the numbers could be changed in memory
	// having the numbers private and accessed through methods makes this harder. although it's possible to
	// modify the values too
	
	// all of this has been done so people cant cheat (since they can modify pwplayerprefs and memory easily with GameGuardian)
	public string HashGenerator() {
		// Combines score, wave, continues left, combo and longest combo into one string and
		// appends FastHash of that string wrapped in fixed text. A change to any of these values
		// changes the result.
		string s = ((44811 + score * numWave * numContinuesLeft * 11).ToString("X6")) + (score*171).ToString() + (combo*34).ToString() + (longestCombo*133).ToString() + (numWave*43).ToString() + (numContinuesLeft*911).ToString() ;
        s += antiCheating.FastHash("f2k3"+s+"xadp");
        return s;
	}
	
	public MatchStatesPersistenceData GetPersistenceData(){
		return persistenceData;
	}
	
	public int bonusCoins {get; private set;}
	public int bonusCoinsPercentage {get; private set;}
	
	/// <summary>
	/// The bonus is truncated to an int: 200 coins at 10% gives 20 for a total of 220, while 15
	/// coins at 10% gives 1.5, which becomes 1.
	/// </summary>
	public void ComputeCoins() {
		coins = MetaGame.Instance.PointsToCoins(score);
		Debug.Log("isQuestDailyBonusGame "+isQuestDailyBonusGame);
		if(isQuestDailyBonusGame) {
			bonusCoinsPercentage = ConfigData.Instance.data.questsDailyBonusPercentage;
			bonusCoins = (int)((float)coins * (float)bonusCoinsPercentage / 100f);
			Debug.Log("bonus coins "+bonusCoins);
			coins += bonusCoins;
			
			Quests.Instance.ConsumeDailyBonusGameIfNecessary();
		}
	}
	
	/// <summary>
	/// The score-by-type entry for this type must already exist, or the += on the dictionary throws
	/// KeyNotFoundException.
	/// </summary>
	public void AddScore(int points,  ScoreType scoreType){
		score += points;
		persistenceData.scoreByType[scoreType.ToString()] += points;
		if(OnChangeScore != null) OnChangeScore(score, points);
	}
	
	/// <summary>
	/// Saved data replaces the whole persistence object without going through ModifyValue, so the
	/// stored hash is refreshed right after. A fresh match zeroes every score type and starts at
	/// wave 1 with score 0. In both cases listeners get the current score with 0 points added.
	/// </summary>
	public void InitStats(MatchStatesPersistenceData continueData){
		if(continueData != null){
			persistenceData = continueData;
			antiCheating.UpdateStoredHash();
		} else {
			foreach(ScoreType key in Enum.GetValues(typeof(ScoreType))){
				persistenceData.scoreByType[key.ToString()] = 0;
			}		
			numWave = 1;
			score = 0;
		}
		if(OnChangeScore != null) OnChangeScore(score,0);
	}
	
	public void IncNumWave(){
		numDeathsBecauseOfDrawingOverEnemyThisWave = 0;
		numDeathsOnThisWave = 0;
		numWave++;
		if(OnNumWaveIncrease != null) OnNumWaveIncrease(numWave);
	}
	
	public void IncDeaths() {
		numDeathsOnThisWave++;
	}
	public void IncDeathsBecauseOfDrawingOverEnemy() {
		persistenceData.numDeathsBecauseOfDrawingOverEnemy++;
		numDeathsBecauseOfDrawingOverEnemyThisWave++;
	}
	
	/// <summary>
	/// Longest combo is updated inside its own ModifyValue call, so the hash stays consistent when
	/// combo overtakes it.
	/// </summary>
	public void IncCombo(){		
		combo++;
		if(combo>persistenceData.longestCombo){
			antiCheating.ModifyValue("longc", delegate() {
				persistenceData.longestCombo = combo;
			});
		}
		if(OnComboIncrease != null) OnComboIncrease(combo);	
	}
	
	public void IncComboScore(int _points){
		comboScore += _points;
	}
	
	public void ResetComboCounter() {
		combo = 0;		
		comboScore = 0;
	}
	
	/// <summary>
	/// Called once by Match.ContinueGame for each resume.
	/// </summary>
	public void UseAContinue() {
		numContinuesLeft--;
	}

	/// <summary>
	/// Records each character at most once, however many times it is used.
	/// </summary>
	public void UseCharacter(string character) {
		if(persistenceData.usedCharacters.Contains(character)) return;
		persistenceData.usedCharacters.Add(character);
	}
	
	public bool IsUsedCharacter(string character){
		return persistenceData.usedCharacters.Contains(character);
	}

	public void SetStageName(string stageName){
		persistenceData.stage = stageName;
	}
}
