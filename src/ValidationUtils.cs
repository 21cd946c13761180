/*
 * Rejects a quest icon prefab name that is null, empty or maps to GameResourceName.none, throwing
 * MissingFieldException that names the thing it belongs to.
 */
using System;

public static class ValidationUtils
{
	public static void ValidateQuestIcon(string iconPrefabName, string thingName)
	{
		if(string.IsNullOrEmpty(iconPrefabName))
		{
			throw new MissingFieldException("QuestKillEnemiesWhileUsingPowerup requires questIconPrefab - " + thingName);		
		}
		if(GameResources.Instance.GetGameResourceEnumByName(iconPrefabName) == GameResourceName.none)
		{
			throw new MissingFieldException("QuestKillEnemiesWhileUsingPowerup could not find questIconPrefab " + iconPrefabName + " - " + thingName);		
		}
	}
}
