/*
 * Counts paid shrine uses toward the target in the first parameter. It is not stage dependent and
 * runs no tutorial/stage check; each payment event adds one and saves at once.
 */
using UnityEngine;
using System;

public class QuestUsePaidShrine : QuestBase {

	public override bool IsStageDependent()
    {
        return false;
    }

	public override string GetDescription()
	{
		return Translator.Instance.Translate(Translator.TranslatorKeys.QuestUsePaidShrine, 
	                                     new string[] { data.config.parameters[0].ToString() } );
	}

	public override string GetDescriptionDetails()
	{
		return " (" + data.currentAmount + " / " + data.config.parameters[0].ToString() + ")";
	}

	public override void Init()
	{
		ShrineUI.OnShrinePay += OnShrinePay;
	}

	public override void Deinit()
	{
		ShrineUI.OnShrinePay -= OnShrinePay;
	}

	/// <summary>
	/// The donation cost does not matter: a payment of any size counts as one use.
	/// </summary>
	private void OnShrinePay(int donationCost)
	{
		this.data.currentAmount++;
		// Counted outside play, so saved at once, as a completion is.
		Quests.Instance.SaveIfChanged();
		
		// With a target of 3, the third payment completes the quest.
		if (this.data.currentAmount >= int.Parse(data.config.parameters[0]))
		{
			Quests.Instance.QuestCompleted(this);
		}
	}

	public override void ValidateConfigData()
	{
		if (data.config.parameters.Length != 1)
		{
			throw new Exception("QuestUsePaidShrine requires 1 parameter");
		}
		
		int amount = int.Parse(data.config.parameters[0]);

		if (amount <= 0)
		{
			throw new Exception("QuestUsePaidShrine amount can't be <=0 : " + amount);
		}
	}
}
