/*
 * Base for quests: keeps QuestData and a snapshot of its amount and completion to detect changes
 * since the last save. It picks random rewards from config and builds translated descriptions with
 * stage and single-game suffixes. Subclasses supply the abstract parts and may replace the icon.
 */
using System;
using UnityEngine;

public abstract class QuestBase {

	public QuestData data;
	private bool previouslyCompleted;
	private int previouslySavedAmount;

	public void SetValues(QuestData newData) {
		data = newData;
		// New data starts out counting as unchanged.
		UpdatePreviouslySavedAmounts();
	}

	public bool AmountsChanged() {
		if (data.currentAmount != previouslySavedAmount) {
			return true;
		}
		// For example, a saved amount of 3 with a current amount of 3, but completion turning
		// true, still counts as a change.
		if (data.completed != previouslyCompleted) {
			return true;
		}
		return false;
	}

	public void UpdatePreviouslySavedAmounts() {
		previouslySavedAmount = data.currentAmount;
		previouslyCompleted = data.completed;
	}

	public void ComputeRewards() {
		PossibleRewards[] rewards = data.config.rewards;
		// Random.Range with ints excludes its upper end, so each reward set can be picked. An
		// empty rewards array would index out of range.
		PossibleRewards randomRewards = rewards[UnityEngine.Random.Range(0, rewards.Length)];
		if (randomRewards.coins != null && randomRewards.coins.Length > 0) {
			// A field is overwritten only when its list is non-empty; otherwise it keeps its
			// previous value.
			data.rewards.coins = randomRewards.coins[UnityEngine.Random.Range(0, randomRewards.coins.Length)];
		}
		if (randomRewards.tokens != null && randomRewards.tokens.Length > 0) {
			data.rewards.characterTokens = randomRewards.tokens[UnityEngine.Random.Range(0, randomRewards.tokens.Length)];
		}
		if (randomRewards.itemTokens != null && randomRewards.itemTokens.Length > 0) {
			data.rewards.itemTokens = randomRewards.itemTokens[UnityEngine.Random.Range(0, randomRewards.itemTokens.Length)];
		}
		if (randomRewards.powerups != null && randomRewards.powerups.Length > 0) {
			// Power-up rewards are logged and not given.
			Debug.LogError("quests cant give powerup rewards");
		}
	}

	public abstract bool IsStageDependent();
	
	public abstract void ValidateConfigData();

	public abstract void Init();

	public abstract void Deinit();

	public abstract string GetDescription();

	public abstract string GetDescriptionDetails();

	public string GetLongDescription(bool showDesciptionDetailsIfMustCompleteOnSingleGame) {
		string text = GetDescription();

		// The text is the description, then the stage note, then the single-game note, then the
		// details.
		if (IsStageDependent() && data.config.mustCompleteOnStage != null) {
			string stageString = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.StageName, data.config.mustCompleteOnStage);
			text += " " + Translator.Instance.Translate(Translator.TranslatorKeys.QuestCompleteInStage, stageString);
		}
		if (data.config.mustCompleteOnSingleGame) {
			text += " " + Translator.Instance.Translate(Translator.TranslatorKeys.QuestCompleteInASingleGame);
		}
		// Details are shown when asked for, or always for quests that are not single-game.
		if (showDesciptionDetailsIfMustCompleteOnSingleGame || !data.config.mustCompleteOnSingleGame) {
			text += GetDescriptionDetails();
		}
		return text;
	}

	public bool IsTutorialOrWrongStage() {
		// If you are in tutorial, then is tutorial quest.
		if (Match.HasInstance && Match.Instance.IsTutorial) {
			return true;
		}
		// True when the quest needs a stage other than the one last selected.
		if (IsStageDependent() && data.config.mustCompleteOnStage != null && MetaGame.Instance.LatestSelectedStage != data.config.mustCompleteOnStage) {
			return true;
		}
		return false;
	}

	public void SetIcon(Transform parentTransform) {
		GameObject questIconInstance = InstantiateIcon();
		if (questIconInstance == null) {
			Debug.LogError("cant find quest icon");
			return;
		}
		// false keeps the icon's local position and scale under the new parent.
		questIconInstance.transform.SetParent(parentTransform, false);
	}

	// override this method if the card you are using has a specific icon
	public virtual GameObject InstantiateIcon() {
		return GameResources.Instance.CreateInstance(GameResourceName.questIconDefault);
	}
}
