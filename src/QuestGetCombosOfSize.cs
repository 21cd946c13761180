/*
 * Counts combos of one exact size toward a target number of them: the first parameter is how many,
 * the second the combo size. Each combo-increase event passes the tutorial/stage check and a size
 * match before it counts.
 */
using UnityEngine;
using System;

public class QuestGetCombosOfSize : QuestBase {

	public override bool IsStageDependent()
    {
        return true;
    }

	public override string GetDescription()
	{	
		// A target of 1 selects the singular text key; both keys get the combo size first and the
		// count second.
		return Translator.Instance.Translate((int.Parse(data.config.parameters[0]) == 1)? Translator.TranslatorKeys.QuestGetOneComboOfSize : Translator.TranslatorKeys.QuestGetCombosOfSize, 
			new string[]{ data.config.parameters[1].ToString(), data.config.parameters[0].ToString()});		
	}

	public override string GetDescriptionDetails()
	{
		// For a target of 1 the details are empty; otherwise progress reads like " (2 / 5)".
		return (int.Parse(data.config.parameters[0]) == 1)? string.Empty : " (" + data.currentAmount + " / " + data.config.parameters[0].ToString() + ")";
	}

	public override void Init()
	{
		MatchStats.OnComboIncrease += OnComboIncrease;
	}

	public override void Deinit()
	{
		MatchStats.OnComboIncrease -= OnComboIncrease;
	}

	private void OnComboIncrease(int combo)
	{
		if (this.IsTutorialOrWrongStage())
		{
			return;
		}

		// Exact match only: with a size of 5, a reported combo of 4 or 6 is ignored.
		if (combo != int.Parse(data.config.parameters[1]))
		{
			return;
		}

		this.data.currentAmount++;

		if (this.data.currentAmount >= int.Parse(data.config.parameters[0]))
		{
			Quests.Instance.QuestCompleted(this);
		}		
	}

	public override void ValidateConfigData()
	{
		if (data.config.parameters.Length != 2)
		{
			throw new Exception("QuestGetCombosOfSize requires 2 parameters");
		}
		
		int amount = int.Parse(data.config.parameters[0]);
		
		if (amount <= 0)
		{
			throw new Exception("QuestGetCombosOfSize amount can't be <=0 : " + amount);
		}

		int comboSize = int.Parse(data.config.parameters[1]);
		
		if (comboSize <= 0)
		{
			throw new Exception("QuestGetCombosOfSize comboSize can't be <=0 : " + comboSize);
		}
	}	
}
