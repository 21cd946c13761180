// The menu jobs as a player does them: stage and bear for a match, customize, quest rewards, quest swap by video, stage unlocks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Xunit;

/// <summary>
/// Each test writes a save whose JSON sets up one case, boots it to the main menu through GameBoot,
/// drives the screens by clicking names on the device, then checks the game's singletons or the
/// printed screen. Most tests then boot the same profile again, so the second half checks only what
/// the save kept.
/// </summary>
public class MenuJobsTests {
	/// <summary>A profile folder whose save holds this JSON (inside the braces, after the tutorial flags).</summary>
	static string Profile(string metagame) => GameBoot.Profile("{" + GameBoot.TutorialDone + metagame + "}");

	/// <summary>A saved quest set: number numQuest, one quest per (config index, type, target, amount done); none of them rolled again.</summary>
	internal static string Quests(int numQuest, params (int index, string type, int target, int done)[] quests) {
		// The leading comma in the result lets it follow the tutorial flags. A quest counts as
		// completed once done reaches target: (0, "killEnemies", 10, 10) saves completed true.
		// numInSet numbers the quests 1, 2, 3 in order, and every given index goes into
		// randomQuestsToIgnore.
		var list = new List<string>();
		foreach (var q in quests)
			list.Add("{\"config\":{\"index\":" + q.index + ",\"questType\":\"" + q.type + "\",\"parameters\":[\"" + q.target + "\"],\"rewards\":[{\"coins\":[100]}],\"spawnChance\":100},"
				+ "\"rewards\":{\"coins\":100},\"currentAmount\":" + q.done + ",\"completed\":" + (q.done >= q.target ? "true" : "false") + ",\"numInSet\":" + (list.Count + 1) + "}");
		return ",\"quests\":{\"numQuest\":" + numQuest + ",\"currentQuests\":[" + string.Join(",", list) + "],"
			+ "\"randomQuestsToIgnore\":[" + string.Join(",", Array.ConvertAll(quests, q => q.index)) + "]}";
	}

	/// <summary>
	/// A click must print nothing, which means the name was found; the game then runs for wait
	/// seconds so the screen can settle.
	/// </summary>
	static void Click(string name, float wait = 1) {
		Assert.Equal("", GameBoot.Device("click " + name));
		GameBoot.Device("wait " + wait);
	}

	static string Screen() => GameBoot.Device("screen");

	[Fact]
	public void TheChosenStageAndBearStartTheMatchAndAreRememberedForTheNext() {
		// Spooky Thicket and teleportBear are unlocked in the save, so both can be picked on the
		// menus.
		string profile = Profile(",\"unlockedStages\":[\"main\",\"spookyStage\"],\"characters\":{\"teleportBear\":{\"skills\":{\"isUnlocked\":1}}}");
		GameBoot.BootToMenu(profile);
		Click("playButton");
		Click("Spooky Thicket");
		Click("continueButton");
		Click("fullAreaButton"); // the last bear in the carousel: teleportBear
		Click("startButton");
		// The player is set some frames after the match appears, so the test waits for both, up to
		// 5 s.
		Assert.True(GameBoot.RunUntil(() => Match.HasInstance && Match.Instance.player != null, 5));
		Assert.Equal(StageManager.StageGroup.spookyStage, Match.Instance.stageGroup);
		Assert.Same(ConfigData.Instance.GetCharacterData("teleportBear"), Match.Instance.player.data);

		// This is a fresh boot on the same folder, so these values can only come from the saved
		// profile.
		GameBoot.BootToMenu(profile);
		Assert.Equal("spookyStage", MetaGame.Instance.LatestSelectedStage);
		Assert.Equal("teleportBear", MetaGame.Instance.latestCharacterUsedToStartMatch);
	}

	[Fact]
	public void AnUnlockedSwordIsEquippedAndKeptButALockedOneIsNot() {
		string profile = Profile(",\"itemTokens\":{\"fishSword\":6}");
		GameBoot.BootToMenu(profile);
		Click("customizeButton");
		Click("Trails");
		Click("Swords");
		int changes = 0;
		// The handler is added after the category clicks, so only the two item picks below are
		// counted.
		UnityEngine.Object.FindObjectOfType<CustomizeSelectUI>().OnItemChanged += item => changes++;
		Click("fullAreaButton"); // the last sword Kodiak may use: the fish sword, unlocked
		Click("0/8 tokens"); // the katana, locked
		Assert.Equal(2, changes); // once per pick, however often the category changed
		Assert.Equal("fishSword", MetaGame.Instance.GetCharacterItem("bear", CustomizeItemCategory.sword));

		GameBoot.BootToMenu(profile);
		Assert.Equal("fishSword", MetaGame.Instance.GetCharacterItem("bear", CustomizeItemCategory.sword));
		Click("customizeButton");
		Assert.Contains("\"Fish\"", Screen());
	}

	[Fact]
	public void ACompletedQuestSetsRewardIsCollectedOnce() {
		// The save starts with 50 coins, and the one finished quest pays 100, giving 150 below.
		string profile = Profile(",\"cash\":50" + Quests(1, (0, "killEnemies", 10, 10)));
		GameBoot.BootToMenu(profile);
		Click("questsButton");
		Click("collectRewardsButton");
		Assert.Equal(150, MetaGame.Instance.cash);

		// The second boot shows the collection was saved: there is no button, and the cash is not
		// paid twice.
		GameBoot.BootToMenu(profile);
		Click("questsButton");
		Assert.DoesNotContain("collectRewardsButton", Screen());
		Assert.Equal(150, MetaGame.Instance.cash);
	}

	[Fact]
	public void AWatchedVideoReplacesAQuestWithAnother() {
		string profile = Profile(Quests(4, (0, "killEnemies", 25, 0), (6, "completeGames", 4, 0), (8, "collectLoot", 30, 0)));
		GameBoot.BootToMenu(profile);
		Click("questsButton");
		Assert.Contains("\"Collect 30 loot (0 / 30)\"", Screen());
		// The video length is a static, so it is put back in finally; otherwise later tests would
		// see 0.1 s.
		float videoSeconds = AdNetwork.videoSeconds;
		try {
			AdNetwork.videoSeconds = 0.1f;
			Click("swapButton"); // the last quest's
			// The half-second wait outlasts the 0.1 s video, so the swap has finished before the
			// screen is read.
			Click("replaceQuestButtonYes", 0.5f);
		} finally {
			AdNetwork.videoSeconds = videoSeconds;
		}
		string screen = Screen();
		Assert.DoesNotContain("\"Collect 30 loot (0 / 30)\"", screen);
		Assert.Contains("\"Defeat 25 enemies (0 / 25)\"", screen);
		Assert.DoesNotContain("[swapButton]", screen); // one swap a day

		GameBoot.BootToMenu(profile);
		// After the swap the save still holds three quests, and none of them is the replaced
		// collectLoot quest at index 8.
		Assert.Equal(3, global::Quests.Instance.GetCurrentQuests().Count);
		Assert.DoesNotContain(global::Quests.Instance.GetCurrentQuests(), q => q.data.config.questType == "collectLoot" && q.data.config.index == 8);
	}

	[Fact]
	public void FinishingTheRequiredQuestSetUnlocksTheStageOnTheStagesScreen() {
		// Set 2's only quest is done (300 of 300), which should clear set 2's lock and leave the
		// set 4 stage locked.
		string profile = Profile(Quests(2, (0, "score", 300, 300)));
		GameBoot.BootToMenu(profile);
		Click("playButton");
		string screen = Screen();
		Assert.DoesNotContain("\"Finish quest set 2 to unlock\"", screen);
		Assert.Contains("\"Finish quest set 4 to unlock\"", screen);
		Assert.True(MetaGame.Instance.IsStageUnlocked("spookyStage"));
	}
}
