/*
 * Completes when the score reported by a score change reaches the target in the first parameter.
 * It reads the running score, not the points added, so earlier score changes add nothing to later
 * ones and no count is saved.
 */
using UnityEngine;
using System;

public class QuestScore : QuestBase {

	public override bool IsStageDependent()
    {
        return true;
    }

	public override string GetDescription()
	{
		return Translator.Instance.Translate(Translator.TranslatorKeys.QuestScore, 
		                                     new string[] { int.Parse(data.config.parameters[0]).ToString("n0")});
	}

	public override string GetDescriptionDetails()
	{
		return string.Empty;
	}

	public override void Init()
	{
		MatchStats.OnChangeScore += OnChangeScore;
	}

	public override void Deinit()
	{
		MatchStats.OnChangeScore -= OnChangeScore;
	}	

	public override void ValidateConfigData()
	{
		if (data.config.parameters.Length != 1)
		{
			throw new Exception("QuestScore requires 1 parameter");
		}
		
		int amount = int.Parse(data.config.parameters[0]);
		
		if (amount <= 0)
		{
			throw new Exception("QuestScore amount can't be <=0 : " + amount);
		}
	}

	private void OnChangeScore(int score, int pointsThisTime)
	{
		if (this.IsTutorialOrWrongStage())
		{
			return;
		}

		// Example: with a target of 5000, a score of 4900 and then 5100 after a 200-point gain;
		// only the second call completes the quest.
		if (score >= int.Parse(data.config.parameters[0]))
		{
			Quests.Instance.QuestCompleted(this);
		}
	}
}
