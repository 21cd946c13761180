/*
 * Limits upgrade counting to one skill type, given in the second parameter, with the first as the
 * target; its text uses the skill type's title.
 */
using UnityEngine;
using System;

public class QuestUpgradeSkillsOfType : QuestUpgradeSkills {

	public override string GetDescription()
	{		
		// For a target of 1 the singular key needs only the title; otherwise the title and the
		// count are passed.
		if (int.Parse(data.config.parameters[0]) == 1)
		{
			return Translator.Instance.Translate(Translator.TranslatorKeys.QuestUpgradeOneSkillOfType, 
			                                     new string[]{ SkillTypes.GetTitle(data.config.parameters[1]) });
		}
		return Translator.Instance.Translate(Translator.TranslatorKeys.QuestUpgradeSkillsOfType, 
			new string[]{ SkillTypes.GetTitle(data.config.parameters[1]), data.config.parameters[0].ToString()});		
	}

	public override string GetDescriptionDetails()
	{
		return (int.Parse(data.config.parameters[0]) == 1)? string.Empty : " (" + data.currentAmount + " / " + data.config.parameters[0].ToString() + ")";
	}

	public override void ValidateConfigData()
	{
		if (data.config.parameters.Length != 2)
		{
			throw new Exception("QuestUpgradeSkillsOfType requires 2 parameters");
		}
		
		int amount = int.Parse(data.config.parameters[0]);
		
		if (amount <= 0)
		{
			throw new Exception("QuestUpgradeSkillsOfType amount can't be <=0 : " + amount);
		}

		// An empty title from SkillTypes.GetTitle is taken to mean an unknown type.
		if (SkillTypes.GetTitle(data.config.parameters[1]) == string.Empty)
		{
			throw new Exception("QuestUpgradeSkillsOfType unknown type '" + data.config.parameters[1] + "'");
		}
	}

	public override bool Conditional(string characterName, string skill, int level)
	{
		// Exact string match between the upgraded skill and the configured type.
		return skill == data.config.parameters[1];
	}
}
