/*
 * Narrows loot counting to one loot type named in the second parameter, while the first parameter
 * stays the target amount. It reuses the base counting and adds a type-specific icon, description
 * and validation.
 */
using UnityEngine;
using System;

public class QuestCollectLootOfType : QuestCollectLoot {

	public override bool IsStageDependent()
    {
        return true;
    }

	public override GameObject InstantiateIcon()
	{
		string lootTypeName = data.config.parameters[1];	

		// The loot type name is a key into the config's loot types, and that entry names the icon
		// prefab to instantiate.
		string questIconPrefabName = ConfigData.Instance.data.lootTypes[lootTypeName].questIconPrefab;

		return GameResources.Instance.CreateInstanceByEnumName(questIconPrefabName);		
	}

	public override string GetDescription()
	{	
		return Translator.Instance.Translate(Translator.TranslatorKeys.QuestCollectLootOfType, 
			new string[]{ data.config.parameters[0].ToString(), Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.LootName, 
			                                                                                                   data.config.parameters[1])});		
	}	

	/// <summary>
	/// Checks run in the order count, icon, amount, translation, so a config fails on the first
	/// rule it breaks.
	/// </summary>
	public override void ValidateConfigData()
	{
		if (data.config.parameters.Length != 2)
		{
			throw new Exception("QuestCollectLootOfType requires 2 parameters");
		}

		// icon
		string lootTypeName = data.config.parameters[1];	
		string questIconPrefabName = ConfigData.Instance.data.lootTypes[lootTypeName].questIconPrefab;
		ValidationUtils.ValidateQuestIcon(questIconPrefabName, lootTypeName);
		
		// amount
		int amount = int.Parse(data.config.parameters[0]);
		
		if (amount <= 0)
		{
			throw new Exception("QuestCollectLootOfType amount can't be <=0 : " + amount);
		}

		// loot
		if (Translator.Instance.HasDictionaryElement(Translator.TranslatorDictionaryKeys.LootName, data.config.parameters[1]) == false)
		{
			throw new Exception("QuestCollectLootOfType unknown loot type '" + data.config.parameters[1] + "'");
		}
	}

	public override bool Conditional(LootData lootData)
	{
		// Plain string equality, so the config value must match the loot's type exactly, case
		// included.
		return data.config.parameters[1] == lootData.type;
	}
}
