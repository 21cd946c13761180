/*
 * Adds up points earned across score changes until the sum reaches the target in the first
 * parameter. Unlike QuestScore, which looks at the running score, it accumulates each change's
 * delta into the saved count.
 */
using UnityEngine;
using System;

public class QuestEarnPoints : QuestBase {

	public override bool IsStageDependent()
    {
        return true;
    }

	public override string GetDescription()
	{
		int questPointsForCompletion = int.Parse(data.config.parameters[0]);
		// Clamped so overshooting shows zero left: a target of 1000 with 1200 earned gives max(0,
		// -200) = 0.
		int questPointsLeft = Mathf.Max(0, questPointsForCompletion - data.currentAmount);

		return Translator.Instance.Translate(Translator.TranslatorKeys.QuestEarnPoints, new string[] { questPointsForCompletion.ToString("n0"), questPointsLeft.ToString("n0") });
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
			throw new Exception("QuestEarnPoints requires 1 parameter");
		}
		
		int amount = int.Parse(data.config.parameters[0]);
		
		if (amount <= 0)
		{
			throw new Exception("QuestEarnPoints amount can't be <=0 : " + amount);
		}
	}

	private void OnChangeScore(int score, int pointsThisTime)
	{
		if (this.IsTutorialOrWrongStage()) {
			return;
		}

		// Adds the delta, so several score events each contribute their own points.
		data.currentAmount += pointsThisTime;
	
		if (data.currentAmount >= int.Parse(data.config.parameters[0]))
		{
			Quests.Instance.QuestCompleted(this);
		}
	}
}
