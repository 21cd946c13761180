using System;
using System.Collections.Generic;

/// <summary>
/// Saved quest progress and reset timers for the player's daily quests.
/// </summary>
public class QuestsMetagameData
{
    public int numQuest;
    public QuestData[] currentQuests;
    /// <summary>
    /// MinValue means no reset time has been set yet.
    /// </summary>
    public DateTime currentQuestsResetTime = DateTime.MinValue;
    public bool hasToGenerateQuestsResetTime;
    /// <summary>
    /// Config indexes of quests that must not be rolled again.
    /// </summary>
    public List<int> randomQuestsToIgnore = new List<int>();

    public int dailyBonusGamesLeft;

    // usar botón del NO para obtener una misión diferente
    public DateTime resetTimeForUsingQuestReplacementAgain = DateTime.MinValue;
}
