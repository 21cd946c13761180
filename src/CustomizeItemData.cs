/*
 * Describes one customization item read from config and checks it. Validate throws on the first
 * invalid field. It tests the category and the prefabs, then any listed earn locations,
 * prerequisite items and characters against the loaded config. ValidateConfigData runs Validate
 * over every item, logging each failure under the item's key and carrying on with the rest.
 */
using System;
using UnityEngine;

public class CustomizeItemData
{
	public string type;
	public string iconPrefab;
	public int numTokensToUnlock;
	public string itemPrefab;
    public string[] canBeEarnedAt;
    public string[] unlockIf;		// it can be unlocked if ALL the items in unlockIf are unlocked
    public string[] availableForCharacters;
    
    public void Validate()
    {
		if (!type.IsPartOfEnum<CustomizeItemCategory>())
			throw new Exception("invalid type: "+type);

		if (!GameResources.Instance.HasPrefab(iconPrefab))
			throw new Exception("invalid iconPrefab: "+iconPrefab);

		// An empty sword itemPrefab keeps the character's own sword.
		if (!(itemPrefab == string.Empty && type == CustomizeItemCategory.sword.ToString()) && !GameResources.Instance.HasPrefab(itemPrefab))
			throw new Exception("invalid itemPrefab: "+itemPrefab);

        // A null list skips its check, and an empty array passes.
        if (canBeEarnedAt != null)
        {
	        foreach (string k in canBeEarnedAt)
	        {
				if (!k.IsPartOfEnum<RandomItemFrom>())
					throw new Exception("invalid canBeEarnedAt: "+k);
            }
        }

        if (unlockIf != null)
        {
	        foreach (string k in unlockIf)
	        {
				// Prerequisites must be keys of the customization dictionary, so this check needs
				// the whole customization file loaded.
				if (!ConfigData.Instance.data.customization.ContainsKey(k))
					throw new Exception("invalid unlockIf: "+k);
	        }
	    }

        if (availableForCharacters != null)
        {
	        foreach (string k in availableForCharacters)
	        {
				if (!ConfigData.Instance.data.characters.ContainsKey(k))
					throw new Exception("invalid availableForCharacters: "+k);
	        }
	    }
    }

    public static void ValidateConfigData()
    {
    	Debug.Log("---------- Validating all customization data");

        foreach (var k in ConfigData.Instance.data.customization) {
        	try {
        		k.Value.Validate();
	        } catch (Exception e) {
	        	Debug.LogError(k.Key + ": " + e.Message);
	        }
        }
	}
}
