/*
 * Holds the game's loaded configuration in one shared ConfigData object, created on first use,
 * whose data field is a ConfigDataVariant that ConfigPreloader fills from the config files. Game
 * code reaches values through ConfigData.Instance, either by reading data's fields directly or
 * through the lookup methods. Each lookup checks one dictionary and, when the key is absent, logs
 * an error and returns null. Because data starts out null, every lookup needs the preloader to
 * have set it first.
 */
using UnityEngine;
using DarkConfig;
using System.Collections.Generic;

/// <summary>
/// This is a plain field container that DarkConfig's reifier fills by field name. Initializers give
/// some fields starting values, while the dictionaries and arrays stay null until a config document
/// supplies them.
/// </summary>
public class ConfigDataVariant {
    // Other
    public Vector3 cameraPosition;
    public float cameraOrthographicSize;
    public float shadowCameraDistance;
    public float defaultSummoiningSeconds = 1f;

    // Meta Game Configs
    public float pointsToCoinsRatio;
    public float numSecondsTryAgainButtonIsHidden;
    public int maxNumContinues;

    public int shrineDonationCost;
    public float minutesBetweenAdsShrine;

    public int numCoinsToDrawAttentionToHomeButton;
    public int minCoinsNeededToShowUpgradesTutorial;
    public int minGamesAfterShrineTutorialToShowUpgradesTutorial;
    public int questsDailyBonusNumGames;
    public int questsDailyBonusPercentage;

    public Dictionary<string, string[]> randomCharacterTokens;

    public PossibleRewards[][] shrineAdRewards;
    public PossibleRewards[] shrinePaidRewards;
    public PossibleRewards[] shrineDefaultRewards;

    public Dictionary<string, ArenaData> arenas;

    // gameplay configs

    public float endOfInvincibilityDestroyDistance;
    public float timeLeftAlertBarThreshold = 0.5f;
    public float minSecondsForTimeLeftBar = 20f;
    public int numDojoPurchasesBeforeStartDrawingAttentionToShine = 3;
    public int numDojoPurchasesBetweenDrawingAttentionToShineAgain = 2;

    public float tooCloseAlertEnemyDistance = 3f;
    public int tooCloseAlertMaxWave = 4;
    public int tooCloseAlertNumTutorialFailures = 3;
    public int tooCloseAlertMinGamesBetweenAlerts = 2;

    public PlayerData playerData;
    /// <summary>
    /// The preloader fills this entry by entry. Each PlayerData is the shared playerData values
    /// with that character's own node applied over them, and GetCharacterData reads from it.
    /// </summary>
    public Dictionary<string, PlayerData> characters;
    public PathRecorderData pathRecorderData;
    public Dictionary<string, EnemyData> enemyTypes;
    public Dictionary<string, BulletData> bulletTypes;
    public Dictionary<string, LootData> lootTypes;
    public Dictionary<string, PowerUpData> powerUpTypes;
    public Dictionary<string, string> auxGraphics;
    public Dictionary<string, GateData> gates;
    public Dictionary<string, HordeType> hordeTypes;
    public Dictionary<string, HordeLootType> hordeLootTypes;
    public Dictionary<string, HordeData[]> hordes;
    public Dictionary<string, StageData> stages;
    public Dictionary<string, HordeData> attackWaves;
    public Dictionary<string, CustomizeItemData> customization;

    public QuestConfig[] randomQuests;
    public QuestConfig[][] initialQuests;
}

/// <summary>
/// The constructor is private, so the Instance property is the only way to obtain the single
/// object.
/// </summary>
public class ConfigData {
    private static ConfigData _instance;
    public ConfigDataVariant data;

    private ConfigData()
    {
    }

    public static ConfigData Instance
    {
        get
        {
            // The object is created on first access, and later calls return that same object, so
            // the data set by the preloader is visible to every caller.
            if (_instance == null) {
				_instance = new ConfigData();
            }

			return _instance;
        }
    }

    /// <summary>
    /// The lookups read through Instance.data, which is this same object because only Instance ever
    /// constructs one. An unknown key logs an error and yields null, so callers must handle a null
    /// result.
    /// </summary>
    public PowerUpData GetPowerUpData(string powerup) {
		if (!Instance.data.powerUpTypes.ContainsKey(powerup)) {
        	Debug.LogError("GetPowerUpData: undefined powerup type: '" + powerup + "'");
			return null;
        }

		return Instance.data.powerUpTypes[powerup];
    }

    /// <summary>
    /// A caller that reads numTokensToUnlock straight from the result throws a
    /// NullReferenceException for an unknown character, after the error has been logged here.
    /// </summary>
    public PlayerData GetCharacterData(string characterName) {
		if (!Instance.data.characters.ContainsKey(characterName)) {
        	Debug.LogError("GetCharacterData: undefined character: '" + characterName + "'");
			return null;
        }

		return Instance.data.characters[characterName];
    }

    public CustomizeItemData GetItemData(string itemName) {
		if (!Instance.data.customization.ContainsKey(itemName)) {
        	Debug.LogError("GetItemData: undefined item: '" + itemName + "'");
			return null;
        }

		return Instance.data.customization[itemName];
    }

    public StageData GetStageData(string stageName) {
		if (!Instance.data.stages.ContainsKey(stageName)) {
        	Debug.LogError("GetStageData: undefined stage: '" + stageName + "'");
			return null;
        }

		return Instance.data.stages[stageName];
    }

    public ArenaData GetArenaData(string arenaName) {
		if (!Instance.data.arenas.ContainsKey(arenaName)) {
        	Debug.LogError("GetArenaData: undefined arena: '" + arenaName + "'");
			return null;
        }

		return Instance.data.arenas[arenaName];
    }
    /// <summary>
    /// This returns the whole array of horde entries stored under the name, not a single entry.
    /// </summary>
    public HordeData[] GetHordeData(string hordeName) {
		if (!Instance.data.hordes.ContainsKey(hordeName)) {
        	Debug.LogError("GetStageData: undefined horde: '" + hordeName + "'");
			return null;
        }

		return Instance.data.hordes[hordeName];
    }
}
