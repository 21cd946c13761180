/*
 * Maps a quest config's type string to a new, empty quest object of the matching class. The string
 * is compared against enum member names, so a config's questType must spell the name exactly;
 * anything else logs an error and yields null.
 */
using UnityEngine;

public class QuestFactory
{
    /// <summary>
    /// Only questType is read; the config is not stored in the returned object here, so attaching
    /// data and calling Init are left to the caller.
    /// </summary>
    public static QuestBase Create(QuestConfig config)
    {    
        // Each branch builds a fresh instance; string equality is ordinal and case-sensitive, so
        // 'KillEnemies' would not match 'killEnemies'.
        if ( config.questType == QuestTypes.killEnemies.ToString() )
        {        
            return new QuestKillEnemies();
        }
        else if ( config.questType == QuestTypes.killEnemiesOfType.ToString() )
        {        
            return new QuestKillEnemiesOfType();
        }
        else if ( config.questType == QuestTypes.killEnemiesWhileUsingPowerup.ToString() )
        {        
            return new QuestKillEnemiesWhileUsingPowerup();
        }
        else if ( config.questType == QuestTypes.killEnemiesUsingFinalAttack.ToString() )
        {        
            return new QuestKillEnemiesUsingFinalAttack();
        }
        else if ( config.questType == QuestTypes.completeGames.ToString() )
        {        
            return new QuestCompleteGames();
        }
        else if ( config.questType == QuestTypes.score.ToString() )
        {        
            return new QuestScore();
        }
        else if ( config.questType == QuestTypes.collectLoot.ToString() )
        {        
            return new QuestCollectLoot();
        }
        else if ( config.questType == QuestTypes.collectLootOfType.ToString() )
        {        
            return new QuestCollectLootOfType();
        }
        else if ( config.questType == QuestTypes.getCombosOfSize.ToString() )
        {        
            return new QuestGetCombosOfSize();
        }
        else if ( config.questType == QuestTypes.usePaidShrine.ToString() )
        {        
            return new QuestUsePaidShrine();
        }
        else if ( config.questType == QuestTypes.upgradeSkills.ToString() )
        {        
            return new QuestUpgradeSkills();
        }
        else if ( config.questType == QuestTypes.upgradeSkillsOfType.ToString() )
        {        
            return new QuestUpgradeSkillsOfType();
        }
        else if ( config.questType == QuestTypes.earnPoints.ToString() )
        {        
            return new QuestEarnPoints();
        }
        else if ( config.questType == QuestTypes.reachWave.ToString() )
        {        
            return new QuestReachWave();
        }        

        // Reached for any unmatched or null type; callers must check for the null result before
        // using it.
        Debug.LogError("unknown quest type: " + config.questType);
        
        return null;
    }
}
