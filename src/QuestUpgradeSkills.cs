/*
 * Counts skill upgrades bought in the store toward the target in the first parameter. It is not
 * stage dependent and skips the tutorial/stage check, so any upgrade event that passes the virtual
 * Conditional filter counts and is saved at once.
 */
using UnityEngine;
using System;

public class QuestUpgradeSkills : QuestBase {

	public override bool IsStageDependent()
	{
		return false;
	}

	public override string GetDescription()
	{	
		// A target of 1 picks the singular text key; otherwise the plural one is used.
		return Translator.Instance.Translate((int.Parse(data.config.parameters[0]) == 1)? Translator.TranslatorKeys.QuestUpgradeOneSkill : Translator.TranslatorKeys.QuestUpgradeSkills, 
			new string[]{ data.config.parameters[0].ToString()});		
	}

	public override string GetDescriptionDetails()
	{
		return " (" + data.currentAmount + " / " + data.config.parameters[0].ToString() + ")";
	}

	public override void Init()
	{
		StoreItemUI.OnBearUpgrade += OnBearUpgrade;
	}

	public override void Deinit()
	{
		StoreItemUI.OnBearUpgrade -= this.OnBearUpgrade;
	}	

	private void OnBearUpgrade(string characterName, string skill, int level, int cost)
	{
		// Returning early leaves both the count and the save untouched.
		if (this.Conditional(characterName, skill, level) == false)
		{
			return;
		}

		this.data.currentAmount++;
		// Counted outside play, so saved at once, as a completion is.
		Quests.Instance.SaveIfChanged();

		if (this.data.currentAmount >= int.Parse(data.config.parameters[0]))
		{
			Quests.Instance.QuestCompleted(this);
		}
	}

	public override void ValidateConfigData()
	{
		if (data.config.parameters.Length != 1)
		{
			throw new Exception("QuestUpgradeSkills requires 1 parameter");
		}
		
		int amount = int.Parse(data.config.parameters[0]);
		
		if (amount <= 0)
		{
			throw new Exception("QuestUpgradeSkills amount can't be <=0 : " + amount);
		}
	}

	/// <summary>
	/// Gets the character, skill and level of each upgrade; the base accepts all of them.
	/// </summary>
	public virtual bool Conditional(string characterName, string skill, int level)
	{
		return true;
	}
}
