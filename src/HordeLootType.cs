/*
 * Plain data holder for a horde's array of loot stages.
 */
using UnityEngine;

public class HordeLootType
{
	public LootStage[] loot;
	
}
