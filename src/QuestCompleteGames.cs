/*
 * Counts completed games toward the target in the first parameter, hooked to the metagame's
 * completed-games event between Init and Deinit. Unlike the in-match counters, it saves progress
 * as soon as it counts, then reports completion once the count reaches the target.
 */
using UnityEngine;
using System;

public class QuestCompleteGames : QuestBase {

	public override bool IsStageDependent()
    {
        return true;
    }

	public override string GetDescription()
	{
		return Translator.Instance.Translate(Translator.TranslatorKeys.QuestCompleteGames, 
		                                     new string[] { data.config.parameters[0].ToString() } );
	}

	public override string GetDescriptionDetails()
	{
		return " (" + data.currentAmount + " / " + data.config.parameters[0].ToString() + ")";
	}

	public override void Init()
	{
		// The event hands over no game details, so every call that passes the stage check counts
		// as exactly one game.
		MetaGame.Instance.OnNumGamesCompletedChanged += this.OnGameCompleted;
	}

	public override void Deinit()
	{
		MetaGame.Instance.OnNumGamesCompletedChanged -= this.OnGameCompleted;
	}

	public override void ValidateConfigData()
	{
		if (data.config.parameters.Length != 1)
		{
			throw new Exception("QuestCompleteGames requires 1 parameter");
		}
		
		int amount = int.Parse(data.config.parameters[0]);

		if (amount <= 0)
		{
			throw new Exception("QuestCompleteGames amount can't be <=0 : " + amount);
		}
	}

	/// <summary>
	/// Games finished in the tutorial or on the wrong stage are ignored.
	/// </summary>
	private void OnGameCompleted()
	{
		if (this.IsTutorialOrWrongStage())
		{
			return;
		}

		this.data.currentAmount++;
		// Counted outside play, so saved at once, as a completion is.
		Quests.Instance.SaveIfChanged();

		// Completion is checked after the save, so the saved count already includes this game.
		if (this.data.currentAmount >= int.Parse(data.config.parameters[0]))
		{
			Quests.Instance.QuestCompleted(this);
		}
	}
}
