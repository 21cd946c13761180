/// <summary>
/// Prefabs held by GameResources; config prefab names must equal these names.
/// </summary>
public enum GameResourceName
{
	none,
	replayKitPrefab,
	pfxArmor,
	pfxEndOfVengeance,
	pfxHitAllEnemies,
	pfxInvincibility,
	pfxSlowMotion,
	pfxTeleportIn,
	pfxTeleportOut,
	popupMaster,
	popupMasterHappy,
	popupNinja,
	questIconDefault,
	storeIconContinues,
	storeIconTokenPackBig,
	storeIconTokenPackSmall,
	menuSwordDefault,
	menuSwordBamboo,
	menuSwordKatana,
	menuSwordFish,
	menuSwordCrystal,
	swordBamboo,
	swordKatana,
	swordFish,
	swordCrystal,
	menuTrailDefault,
	menuTrailFire,
	menuTrailLeaf,
	menuTrailRainbow,
	trailDefault,
	trailFire,
	trailLeaf,
	trailRainbow
}
