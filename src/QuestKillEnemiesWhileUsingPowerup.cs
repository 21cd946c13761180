/*
 * Counts kills made while the player has a given powerup, with the powerup named in the second
 * parameter and the target in the first. It reuses the kill counting and adds the powerup's icon
 * and translated name.
 */
using UnityEngine;
using System;

public class QuestKillEnemiesWhileUsingPowerup : QuestKillEnemies {
	public override GameObject InstantiateIcon()
	{
		string powerUpTypeName = data.config.parameters[1];	

		string questIconPrefabName = ConfigData.Instance.data.powerUpTypes[powerUpTypeName].questIconPrefab;

		return GameResources.Instance.CreateInstanceByEnumName(questIconPrefabName);		
	}

	public override string GetDescription()
	{	
		return Translator.Instance.Translate(Translator.TranslatorKeys.QuestKillEnemiesWhileUsingPowerup, 
			new string[]{ data.config.parameters[0].ToString(), Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.PowerUpName, data.config.parameters[1])});		
	}	

	public override void ValidateConfigData()
	{
		if (data.config.parameters.Length != 2)
		{
			throw new Exception("QuestKillEnemiesWhileUsingPowerup requires 2 parameters");
		}

		// icon
		string powerUpTypeName = data.config.parameters[1];	
		string questIconPrefabName = ConfigData.Instance.data.powerUpTypes[powerUpTypeName].questIconPrefab;
		// Runs before the amount check, so a bad icon is reported even when the amount is also
		// wrong.
		ValidationUtils.ValidateQuestIcon(questIconPrefabName, powerUpTypeName);

		// amount
		int amount = int.Parse(data.config.parameters[0]);

		if (amount <= 0)
		{
			throw new Exception("QuestKillEnemiesWhileUsingPowerup amount can't be <=0 : " + amount);
		}

		// powerup
		string[] powerupsList = new string[]{ PowerUpType.slowMotion.ToString(), PowerUpType.armor.ToString(), PowerUpType.invincibility.ToString() };

		if (Array.IndexOf(powerupsList, data.config.parameters[1]) == -1)
		{
			throw new Exception("QuestKillEnemiesWhileUsingPowerup powerup '" + data.config.parameters[1] + "' is not in the list of valid powerups for this quest type");	
		}			
	}

	/// <summary>
	/// Checked at the moment of the kill, so a kill just after the powerup ends does not count.
	/// </summary>
	public override bool Conditional(EnemyData enemyData, eHurtType hurtType)
	{
		//here is the conditional!			
		return Match.Instance.player.powerUpsController.HasPowerUpByName(data.config.parameters[1]);
	}
}
