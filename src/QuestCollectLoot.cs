/*
 * Counts collected loot toward a target taken from the first config parameter, and reports the
 * quest done once the count reaches it. Init subscribes to the loot event and Deinit removes the
 * handler. Each event passes the tutorial/stage check, then the overridable Conditional filter,
 * before the count grows.
 */
using UnityEngine;
using System;

public class QuestCollectLoot : QuestBase {

	public override bool IsStageDependent()
    {
        return true;
    }

	public override string GetDescription()
	{
		return Translator.Instance.Translate(Translator.TranslatorKeys.QuestCollectLoot, 
			new string[]{ data.config.parameters[0].ToString()});
	}

	public override string GetDescriptionDetails()
	{
		return " (" + data.currentAmount + " / " + data.config.parameters[0].ToString() + ")";
	}

	public override void Init()
	{
		Loot.OnLootCollected += this.OnLootCollected;
	}

	public override void Deinit()
	{
		Loot.OnLootCollected -= this.OnLootCollected;
	}	

	private void OnLootCollected(LootData lootData)
	{
		if (this.IsTutorialOrWrongStage())
		{
			return;
		}

		if (this.Conditional(lootData))
		{
			this.data.currentAmount++;
		
			// Checked after every counted pickup, so with a target of 3 the third matching pickup
			// triggers completion.
			if (this.data.currentAmount >= int.Parse(data.config.parameters[0]))
			{
				Quests.Instance.QuestCompleted(this);
			}
		}
	}

	public override void ValidateConfigData()
	{
		if (data.config.parameters.Length != 1)
		{
			throw new Exception("QuestCollectLoot requires 1 parameter");
		}
		
		int amount = int.Parse(data.config.parameters[0]);
		
		if (amount <= 0)
		{
			throw new Exception("QuestCollectLoot amount can't be <=0 : " + amount);
		}
	}

	public virtual bool Conditional(LootData lootData)
	{
		return true;
	}
}
