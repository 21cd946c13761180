/*
 * Counts enemy kills toward the target in the first parameter and is the base for the typed,
 * powerup and final-attack kill quests. Each kill event passes the tutorial/stage check, then the
 * virtual Conditional filter, which subclasses override with their own rule.
 */
using UnityEngine;
using System;

public class QuestKillEnemies : QuestBase {

	public override bool IsStageDependent()
    {
        return true;
    }

	public override string GetDescription()
	{
		return Translator.Instance.Translate(Translator.TranslatorKeys.QuestKillEnemies, new string[]{ data.config.parameters[0].ToString() });
	}

	public override string GetDescriptionDetails()
	{
		return " (" + data.currentAmount + " / " + data.config.parameters[0].ToString() + ")";
	}

	public override void Init()
	{
		Enemy.OnEnemyKilled += this.OnEnemyKilled;
	}

	public override void Deinit()
	{
		Enemy.OnEnemyKilled -= this.OnEnemyKilled;
	}	

	public override void ValidateConfigData()
	{
		if (data.config.parameters.Length != 1)
		{
			throw new Exception("QuestKillEnemies requires 1 parameter");
		}

		int amount = int.Parse(data.config.parameters[0]);

		if (amount <= 0)
		{
			throw new Exception("QuestKillEnemies amount can't be <=0 : " + amount);
		}
	}

	private void OnEnemyKilled(EnemyData enemyData, eHurtType hurtType)
	{
		if (this.IsTutorialOrWrongStage())
		{
			return;
		}

		if (this.Conditional(enemyData, hurtType))
		{
			this.data.currentAmount++;
		
			// The target is parsed on each counted kill; ValidateConfigData rejects non-numbers
			// and values at or below zero.
			if (this.data.currentAmount >= int.Parse(data.config.parameters[0]))
			{
				Quests.Instance.QuestCompleted(this);
			}
		}
	}

	/// <summary>
	/// Receives the killed enemy's data and how it was hurt; the base accepts every kill.
	/// </summary>
	public virtual bool Conditional(EnemyData enemyData, eHurtType hurtType)
	{
		return true;
	}
}
