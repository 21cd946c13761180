/*
 * Counts kills made by the final attack toward the target in the first parameter, reusing the kill
 * counting and replacing only the filter and description.
 */
using UnityEngine;
using System;

public class QuestKillEnemiesUsingFinalAttack : QuestKillEnemies {

	public override string GetDescription()
	{	
		return Translator.Instance.Translate(Translator.TranslatorKeys.QuestKillEnemiesUsingFinalAttack,
		                                     new string[]{ data.config.parameters[0].ToString()});
	}	

	public override void ValidateConfigData()
	{
		if (data.config.parameters.Length != 1)
		{
			throw new Exception("QuestKillEnemiesUsingFinalAttack requires 1 parameter");
		}

		// amount
		int amount = int.Parse(data.config.parameters[0]);
		
		if (amount <= 0)
		{
			throw new Exception("QuestKillEnemiesUsingFinalAttack amount can't be <=0 : " + amount);
		}
	}

	public override bool Conditional(EnemyData enemyData, eHurtType hurtType)
	{
		// Swing and slash kills count only while the player is in the final attack; a
		// finalAttackObject kill counts whatever that state.
		if (Match.Instance.player.inFinalAttack)
		{
			//these are the final attack hurt types
			if (hurtType == eHurtType.doubleSwing || hurtType == eHurtType.slash)
			{	
				return true;
			}
		}

		return hurtType == eHurtType.finalAttackObject;
	}
}
