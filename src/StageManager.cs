/*
 * Handles the stages of a match, each of which is a named list of hordes from config data. Static
 * members check stage config, map stage names to StageGroup, and unlock stages based on quest
 * progress. An instance tracks the selected stage, its group and stageIndex, the position in that
 * stage's horde list. It is started with SetStageGroup or ForceSpecialStageByName, which pass the
 * horde at stageIndex to its HordeManager. When HordeManager reports all hordes completed, the
 * index moves on and the next horde starts. Deinit must be called to detach from the HordeManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageManager
{
    public enum StageGroup
	{
		/// <summary>
		/// The stageGroup property throws while the group is none, so a stage must be selected
		/// before it is read.
		/// </summary>
		none,	// invalid!
		autoselectFromLatestSelected,  // not really a stage but means just get from last selected
		tutorial,
		special,
		main,
		spookyStage,
		swampStage,
		crystalCave,
		snowyStage
	}

	public static readonly string NEW_STAGE_UNLOCKED = "newStageUnlocked";

	public static Action<string, int> OnStageUnlockedByQuestNumber;

    public StageManager()
    {
        hordeManager = new HordeManager();
        hordeManager.OnAllHordesCompleted += this.OnAllHordesCompleted;
    }

	StageGroup _stageGroup;

	/// <summary>
	/// Compares against enum names exactly, so stage names must match a member's spelling and case.
	/// Any other name gives none.
	/// </summary>
	public static StageGroup GetStageGroupByName(string stageName)
	{
		foreach (StageGroup eachType in Enum.GetValues(typeof(StageGroup)))
		{
			if (eachType.ToString() == stageName)
			{
				return eachType;
			}
		}
		return StageGroup.none;
	}

	/// <summary>
	/// Called for its side effect. Each menu stage that now meets its quest rule is recorded as
	/// unlocked.
	/// </summary>
	public static void CheckAllStagesForUnlocking()
	{
		foreach (KeyValuePair<string, StageData> pair in ConfigData.Instance.data.stages)
		{			
			string stageName = pair.Key;
			StageData stageData = pair.Value;

			if (!stageData.showInMenu)
			{
				continue;
			}

			IsStageAvailableAndUnlocked(stageName);
		}
	}

	public static bool IsStageAvailableAndUnlocked(string stageName)
	{
		StageData stageData = ConfigData.Instance.GetStageData(stageName);
		if (stageData == null) return false;

		if (!stageData.isAvailable)
		{
			return false;
		}

		bool isStageUnlocked = MetaGame.Instance.IsStageUnlocked(stageName);
		if (isStageUnlocked)
		{
			return true;
		}

		int questNumber = stageData.minRequiredQuestNumber;
		// A quest number of 0 or less always unlocks. With a value of 2, quest number 3 unlocks,
		// and quest number 2 unlocks only once all current quests are done.
		bool unlock = questNumber <= 0
		|| Quests.Instance.metagameData.numQuest > questNumber
		|| ((Quests.Instance.metagameData.numQuest == questNumber)
		&& Quests.Instance.allCurrentQuestsCompleted);
		if (unlock)
		{
			// Only stages not yet marked unlocked get here, because an unlocked stage returns at
			// the check above.
			MetaGame.Instance.AddUnlockedStageIfNecessary(stageName);

			if (OnStageUnlockedByQuestNumber != null)
			{
				OnStageUnlockedByQuestNumber(stageName, stageData.minRequiredQuestNumber);
			}

			// Stages free from the start are not saved as newly unlocked.
			if (stageData.minRequiredQuestNumber > 0)
			{
				// Save the stage that is going to be unlocked
				PlayerPrefs.SetString(NEW_STAGE_UNLOCKED, stageName);
			}
		}
		return unlock;
	}

	public static void ValidateConfigData()
	{
		Debug.Log("---------- Validating all stages data");

		var stages = ConfigData.Instance.data.stages;

		string[] mandatoryStages = { "tutorial", "main" };
		foreach (var eachStage in mandatoryStages)
		{
			if (!stages.ContainsKey(eachStage))
			{
				Debug.LogError("the '" + eachStage + "' stage is missing!");
			}
		}

		// Config stages named here may have no StageGroup member.
		string[] optionalStages = { "test" };
		foreach (KeyValuePair<string, StageData> pair in stages)
		{
			string stageName = pair.Key;
			if (GetStageGroupByName(stageName) == StageGroup.none
				&& Array.IndexOf(optionalStages, stageName) == -1)
			{
				Debug.LogError("the stage `" + stageName + "' doesn't have an entry in StageGroup");
			}

			// Each stage's error is caught and logged, so one bad stage does not stop the rest
			// from being checked.
			try
			{
				ValidateStageData(ConfigData.Instance.GetStageData(stageName));
			}
			catch (System.Exception ex)
			{
				Debug.LogError("stage '" + stageName + "':" + ex.Message);
			}			
		}
	}

	static void ValidateStageData(StageData stageData)
	{
		// The field defaults to -1, so a stage that leaves it out fails here.
		if (stageData.minRequiredQuestNumber < 0)
		{
			throw new System.Exception("minRequiredQuestNumber has to be defined and has to be >= 0");
		}

		if (stageData.arena == null)
		{
			throw new System.Exception("arena can't be null");
		}

		if (stageData.hordes == null)
		{
			throw new System.Exception("hordes can't be null");
		}

		// The icon is checked only for stages shown in the menu.
		if(stageData.showInMenu)
		{
			if (stageData.iconPrefab == null)
			{
				throw new Exception("iconPrefab can't be null");
			}

			if (!GameResources.Instance.HasPrefab(stageData.iconPrefab))
			{
				throw new System.Exception("iconPrefab '" + stageData.iconPrefab + "' is undefined");
			}
		}
		
		var theArenaData = ConfigData.Instance.GetArenaData(stageData.arena);
		if(theArenaData == null)
		{
			throw new System.Exception("arena '" + stageData.arena + "' is undefined");
		}

		foreach(var eachHordeName in stageData.hordes)
		{
			var theHordeData = ConfigData.Instance.GetHordeData(eachHordeName);
			if(theHordeData == null)
			{
				throw new System.Exception("horde '" + eachHordeName + "' is undefined");
			}
		}
	}

	//---------------------------------------
	public int stageIndex { get; private set; }
    
    public HordeManager hordeManager { get; private set; }

    //---------------------------------------
    public void Deinit()
	{
		if(hordeManager != null)
		{
			hordeManager.OnAllHordesCompleted -= this.OnAllHordesCompleted;
        	hordeManager.Deinit();
		}       
	}

    /// <summary>
    /// The index moves first. SetHorde then clamps it or quits, and the horde starts only if
    /// SetHorde returns true.
    /// </summary>
    void OnAllHordesCompleted()
	{
		// advance one horde
		stageIndex++;

		if (SetHorde(null))
		{
			hordeManager.StartHorde(null);
		}
	}

	bool SetHorde(HordePersistenceData hordePersistenceData)
	{
		string[] hordes = selectedStage.hordes;
		// With 5 hordes, index 5 ends the match in the tutorial. Other stages reset the index to 4
		// and replay the last horde.
		if (stageIndex >= hordes.Length)
		{
			if (stageGroup == StageGroup.tutorial)
			{
				Match.Instance.Quit(); // Graceful exit for tutorial.
				return false;
			}
			else
			{
				// hacky insurance! just stay on last horde!!!!
				stageIndex = (hordes.Length - 1);
			}
		}

		// Progress is saved under the group name for regular groups only, so tutorial and special
		// runs leave saved indexes unchanged.
		if (stageGroup != StageGroup.tutorial && stageGroup != StageGroup.special)
		{
			MetaGame.Instance.SetStageIndex(stageGroup.ToString(), stageIndex);
		}
		
		hordeManager.ForceHordeByName(hordes[stageIndex], hordePersistenceData);
		                
		return true;
	}

	//---------------------------------------
	public StageData selectedStage { get; private set; }

	public StageGroup stageGroup
	{
		get
		{
			if (_stageGroup == StageGroup.none)
			{
				throw new System.Exception("please select a stage group");
			}
			return _stageGroup;
		}
	}

	/// <summary>
	/// The group's enum name is used as the config stage key, so every group selected here needs a
	/// stage entry with that exact name.
	/// </summary>
	public void SetStageGroup(StageGroup newStageGroup, int stageIndex, HordePersistenceData hordePersistenceData)
	{
		_stageGroup = newStageGroup;

		string stageName = _stageGroup.ToString();
		ForceStageByName(stageName, stageIndex, hordePersistenceData);
	}

	void ForceStageByName(string name, int index, HordePersistenceData hordePersistenceData)
	{
		var stages = ConfigData.Instance.data.stages;
		if (!stages.ContainsKey(name))
		{
			throw new System.Exception("stage name doenst exist: " + name);
		}

		selectedStage = stages[name];
		this.stageIndex = index;

		SetHorde(hordePersistenceData);
	}

	public void ForceSpecialStageByName(string name)
	{
		_stageGroup = StageGroup.special;
		// The start index is read from the special stage's own name, but SetHorde never saves
		// progress for special stages.
		ForceStageByName(name, MetaGame.Instance.GetStageIndex(name), null);
	}
}
