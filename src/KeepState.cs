/*
 * Saves and restores one pending piece of game state across restarts. A KeepStateBase subclass
 * serialises its data as JSON into a KeepStateData tagged with a type name, and MetaGame holds
 * that record. RestoreState reads the record, maps the type string back to KeepStateTypes, builds
 * the matching subclass through Create, hands it the saved payload and calls restore. The record
 * is cleared after each restore attempt, whether it succeeds or throws, so a failing state is not
 * tried again.
 */
using UnityEngine;
using LitJson;
using System;


public class KeepState {
	/// <summary>
	/// Invoked with the raw type string before it is parsed, so listeners also see unknown types.
	/// </summary>
	public static Action<string> OnRecoveringState;

	public static bool RestoreState() {
		try {
			KeepStateData data = MetaGame.Instance.GetKeepStateData();
			if(data == null) {
				return false;
			}
			if(OnRecoveringState != null) {
				OnRecoveringState(data.type);
			}
			KeepStateTypes stateType = StringToKeepStateTypes(data.type);
			if(stateType == KeepStateTypes.none) {
				// Unknown types land in the catch, which clears the record and returns false.
				throw new Exception("unknown type: " + data.type);
			}
			KeepStateBase state = KeepState.Create(stateType);
			// Create leaves the payload empty, so the saved JSON is copied in before restore reads
			// it.
			state.data.data = data.data;
			state.restore();
			// Cleared only after restore returns without throwing; the catch clears it on the
			// failure path.
			MetaGame.Instance.SetKeepStateData(null);
			return true;
		} catch(Exception e) {
			Debug.LogError("RestoreState: "+e.Message);
			MetaGame.Instance.SetKeepStateData(null);
			return false;
		}
	}

	/// <summary>
	/// Matches by enum name and throws for any value without a subclass, including none.
	/// </summary>
	public static KeepStateBase Create(KeepStateTypes type) {
		KeepStateBase state = null;

		string typeName = type.ToString();
		if(typeName == KeepStateTypes.replaceQuest.ToString()) {
			state = new KeepStateReplaceQuest();
		} else if(typeName == KeepStateTypes.freeShrine.ToString()) {
			state = new KeepStateFreeShrine();
		} else if(typeName == KeepStateTypes.gameContinue.ToString()) {
			state = new KeepStateGameContinue();
		}

		if(state != null) {
			state.data = new KeepStateData();
			state.data.type = typeName;
		} else {
			throw new Exception("failed to instantiate " + type.ToString());
		}

		return state;
	}

	/// <summary>
	/// Linear, case-sensitive scan over the enum names; none is the fallback when nothing matches.
	/// </summary>
	public static KeepStateTypes StringToKeepStateTypes(string str) {
		foreach(KeepStateTypes stateType in Enum.GetValues(typeof(KeepStateTypes))) {
			if(stateType.ToString() == str) {
				return stateType;
			}
		}
		return KeepStateTypes.none;
	}
}

/// <summary>
/// type holds a KeepStateTypes name, and data holds the JSON payload written by save.
/// </summary>
public class KeepStateData {
	public string type;
	public string data;
}
public abstract class KeepStateBase {
	public KeepStateData data;

	public abstract void save();
	public abstract void restore();
}

class KeepStateReplaceQuest : KeepStateBase {
	public override void save() {
		// Records the quest index and location that Quests is currently trying to replace.
		dataModel dataToSave = new dataModel();
		dataToSave.questToReplace = Quests.Instance.questIndexWeAreTryingToReplace;
		dataToSave.location = Quests.Instance.locationFromWhereWeAreTryingToReplaceQuest;
		data.data = JsonMapper.ToJson(dataToSave);
	}
	public override void restore() {
		dataModel modelResult = JsonMapper.ToObject<dataModel>(data.data);

		// Opens the main menu and the quest menu before replacing, so the quest list shown can be
		// refreshed afterwards.
		MainMenuUI.InstantiateScreen();
		QuestMenuUI.InstantiateScreen(false);
		Quests.Instance.ReplaceQuestWithRandomQuest(modelResult.questToReplace, modelResult.location);
		if(QuestMenuUI.HasInstance) {
			QuestMenuUI.Instance.UpdateCurrentQuestsList();
		}
	}

	public struct dataModel {
		public int questToReplace;
		public string location;
	}
}

class KeepStateFreeShrine : KeepStateBase {
	/// <summary>
	/// Carries no payload; restore only reopens the shrine screen.
	/// </summary>
	public override void save() {
	}
	public override void restore() {
		ShrineUI.InstantiateScreen(false);
	}
}

class KeepStateGameContinue : KeepStateBase {
	public override void save() {

		GameContinuePersistenceData dataToSave = new GameContinuePersistenceData();
		dataToSave.matchStatsPersistenceData = Match.Instance.matchStats.GetPersistenceData();
		dataToSave.hordePersistenceData = Match.Instance.stageManager.hordeManager.GetPersistenceData();

		data.data = JsonMapper.ToJson(dataToSave);
	}
	public override void restore() {
		GameContinuePersistenceData dataLoaded = JsonMapper.ToObject<GameContinuePersistenceData>(data.data);

		// The stage group is looked up by the stage name saved in the match stats.
		StageManager.StageGroup stageGroup = StageManager.GetStageGroupByName(dataLoaded.matchStatsPersistenceData.stage);
		Match.InstantiateNewMatch(stageGroup, true, dataLoaded);
	}
}

public class GameContinuePersistenceData {
	public MatchStatesPersistenceData matchStatsPersistenceData;
	public HordePersistenceData hordePersistenceData;
}
