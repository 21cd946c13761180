/*
 * Completes once a match reaches the wave number in the first parameter; it keeps no running
 * count, so its progress details are empty.
 */
using UnityEngine;
using System;

public class QuestReachWave : QuestBase {

	public override bool IsStageDependent()
    {
        return true;
    }

	public override string GetDescription()
	{
		// The "n0" format prints the parsed target with group separators for the current culture.
		return Translator.Instance.Translate(Translator.TranslatorKeys.QuestReachWave, 
		                                     new string[] { int.Parse(data.config.parameters[0]).ToString("n0")});
	}

	public override string GetDescriptionDetails()
	{
		return string.Empty;
	}

	public override void Init()
	{
		MatchStats.OnNumWaveIncrease += OnNumWaveIncrease;
	}

	public override void Deinit()
	{
		MatchStats.OnNumWaveIncrease -= OnNumWaveIncrease;
	}	

	public override void ValidateConfigData()
	{
		if (data.config.parameters.Length != 1)
		{
			throw new Exception("QuestReachWave requires 1 parameter");
		}
		
		int amount = int.Parse(data.config.parameters[0]);
		
		if (amount <= 0)
		{
			throw new Exception("QuestReachWave amount can't be <=0 : " + amount);
		}
	}

	private void OnNumWaveIncrease(int numWave)
	{
		if (this.IsTutorialOrWrongStage())
		{
			return;
		}

		// Compares the reported wave directly, so with a target of 10 reaching wave 10 or beyond
		// completes it; earlier waves leave nothing behind.
		if (numWave >= int.Parse(data.config.parameters[0]))
		{
			Quests.Instance.QuestCompleted(this);
		}
	}
}
