/*
 * Restricts kill counting to one enemy type named in the second parameter, with the first still
 * the target. It supplies that enemy's quest icon and translated name, and its validation checks
 * the icon, the amount and that the name has a translation.
 */
using UnityEngine;
using System;

public class QuestKillEnemiesOfType : QuestKillEnemies {
	public override GameObject InstantiateIcon()
	{
		string enemyName = data.config.parameters[1];	

		// The enemy name indexes the config's enemy types to find the icon prefab name.
		string questIconPrefabName = ConfigData.Instance.data.enemyTypes[enemyName].questIconPrefab;
	
		return GameResources.Instance.CreateInstanceByEnumName(questIconPrefabName);		
	}

	public override string GetDescription()
	{	
		return Translator.Instance.Translate(Translator.TranslatorKeys.QuestKillEnemiesOfType, 
			new string[]{ data.config.parameters[0].ToString(), Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.EnemyName, data.config.parameters[1])});		
	}	

	public override void ValidateConfigData()
	{
		if (data.config.parameters.Length != 2)
		{
			throw new Exception("QuestKillEnemiesOfType requires 2 parameters");
		}

		// icon
		string enemyName = data.config.parameters[1];	
		string questIconPrefabName = ConfigData.Instance.data.enemyTypes[enemyName].questIconPrefab;
		ValidationUtils.ValidateQuestIcon(questIconPrefabName, enemyName);

		// amount
		int amount = int.Parse(data.config.parameters[0]);

		if (amount <= 0)
		{
			throw new Exception("QuestKillEnemiesOfType  amount can't be <=0 : " + amount);
		}

		// enemy
		if (Translator.Instance.HasDictionaryElement(Translator.TranslatorDictionaryKeys.EnemyName, data.config.parameters[1]) == false)
		{
			throw new Exception("QuestKillEnemiesOfType  unknown enemy type '" + data.config.parameters[1] + "'");
		}
	}

	public override bool Conditional(EnemyData enemyData, eHurtType hurtType)
	{
		// Uses isTypeOrAltType, so an enemy can match through its alternative type as well as its
		// main one.
		return enemyData.isTypeOrAltType(data.config.parameters[1]);
	}
}
