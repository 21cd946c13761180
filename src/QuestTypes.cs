/// <summary>
/// Names equal the config questType strings that QuestFactory builds.
/// </summary>
public enum QuestTypes
{
	killEnemies,
	killEnemiesOfType,
	killEnemiesWhileUsingPowerup,
	killEnemiesUsingFinalAttack,
	completeGames,
	score,
	collectLoot,
	collectLootOfType,
	getCombosOfSize,
	usePaidShrine,
	upgradeSkills,
	upgradeSkillsOfType,
	earnPoints,
	reachWave
}
