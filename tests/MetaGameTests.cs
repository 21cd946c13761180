using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using Xunit;

/// <summary>The player's saved progress, through the screens and systems that read and write it.</summary>
public class MetaGameTests {
	const string TutorialDone = GameBoot.TutorialDone;
	const int MinutesBetweenAdsShrine = 30; // general.bytes

	static void Click(string name) {
		Assert.Equal("", GameBoot.Device("click " + name));
		GameBoot.Device("wait 2");
	}

	static string Screen() => GameBoot.Device("screen");

	/// <summary>From the main menu: the first stage, the current character.</summary>
	static void StartMatch() {
		Click("Play");
		Click("continueButton");
		Click("Start");
		Assert.True(GameBoot.RunUntil(() => UnityEngine.Object.FindObjectOfType<Player>() != null, 5));
	}

	/// <summary>A pending free shrine (the app closed while its ad played), the ad last used that long ago.</summary>
	static string FreeShrineProfile(double minutesSinceAd, int ninjaTokens = 0) {
		string lastAd = DateTime.Now.AddMinutes(-minutesSinceAd).ToString(CultureInfo.InvariantCulture);
		return GameBoot.Profile("{" + TutorialDone + ",\"latestShrineAdsUsageTime\":\"" + lastAd + "\",\"keepState\":{\"type\":\"freeShrine\"},"
			+ "\"characters\":{\"smallNinja\":{\"skills\":{\"numTokens\":" + ninjaTokens + "}}}}");
	}

	static void BootToShrine(string profile) {
		GameBoot.Start(profile);
		Assert.True(GameBoot.RunUntil(() => ShrineUI.HasInstance, 10));
		GameBoot.Device("wait 1");
	}

	[Fact]
	public void AnUpgradeBoughtInTheDojoSurvivesAReloadOfTheProfile() {
		string profile = GameBoot.Profile("{" + TutorialDone + ",\"isUpgradesTutorialDone\":true,\"cash\":1000}");
		GameBoot.BootToMenu(profile);
		Click("Dojo");
		Assert.DoesNotContain("\"1/3\"", Screen());
		Click("Upgrade"); // the last card: Loot reach, 100 coins
		Assert.Contains("\"900\"", Screen());

		GameBoot.BootToMenu(profile);
		Click("Dojo");
		string dojo = Screen();
		Assert.Contains("\"900\"", dojo);
		Assert.Contains("\"1/3\"", dojo);
	}

	[Fact]
	public void ATokenPacksItemEnvelopesNeverHoldTheSameItemTwice() {
		// Five items a token short of unlocking and two short of 2 and 3: six envelopes seldom absorb the item tokens.
		GameBoot.BootToMenu(GameBoot.Profile("{" + TutorialDone + ",\"itemTokens\":{\"bambooSword\":4,\"katana\":7,\"fishSword\":5,"
			+ "\"crystalSword\":11,\"fireTrail\":4,\"leafTrail\":6,\"rainbowTrail\":9}}"));
		for (int i = 0; i < 50; i++) {
			List<string> items = new ComputePackRewards().ComputeSmallTokenPackRewards().FindAll(r => r.itemToken != null).ConvertAll(r => r.itemToken);
			Assert.Equal(items.Count, new HashSet<string>(items).Count);
		}
	}

	[Fact]
	public void TheLastTokenFromTheShrineUnlocksTheCharacterAndAnnouncesIt() {
		BootToShrine(FreeShrineProfile(MinutesBetweenAdsShrine + 1, ninjaTokens: 9));
		Click("Free gift"); // the first ad payout: one character token, the only one the config allows is Little Ninja's
		GameBoot.Device("wait 4");
		string screen = Screen();
		Assert.Contains("\"New bear unlocked!\"", screen);
		Assert.Contains("\"Little Ninja\"", screen);
		Assert.Contains(GameBoot.Log, l => l.Contains("bear_unlock") && l.Contains("smallNinja"));
	}

	[Fact]
	public void TheShrineAdGivesAgainOnlyAfterTheConfiguredMinutes() {
		BootToShrine(FreeShrineProfile(MinutesBetweenAdsShrine - 1));
		Click("Free gift");
		Assert.Contains("[donateButton] \"Free gift\"", Screen());
		Assert.DoesNotContain(GameBoot.Log, l => l.Contains("shrine_pull_free"));

		BootToShrine(FreeShrineProfile(MinutesBetweenAdsShrine + 1));
		Click("Free gift");
		Assert.DoesNotContain("[donateButton]", Screen());
		Assert.Contains(GameBoot.Log, l => l.Contains("shrine_pull_free"));
	}

	[Fact]
	public void ATamperedValueInAMatchStopsSaving() {
		string profile = GameBoot.Profile("{" + TutorialDone + "}");
		GameBoot.BootToMenu(profile);
		StartMatch(); // the first game started is saved
		// A memory editor raises the player's health behind the guard's back; the next hit finds it.
		typeof(Player).GetField("_health", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(UnityEngine.Object.FindObjectOfType<Player>(), 999f);
		Assert.True(GameBoot.RunUntil(() => GameBoot.Log.Exists(l => l.Contains("tried to cheat")), 30));
		Click("pauseButton"); // under the cheat popup, which has no button
		Click("Quit");
		StartMatch(); // the second is not

		GameBoot.BootToMenu(profile);
		Assert.Contains("Log: Phantasm: Set num_games_started = 1", GameBoot.Log);
	}

	[Fact]
	public void AProfileNamingWhatTheConfigLacksStillBootsAndPlays() {
		GameBoot.BootToMenu(GameBoot.Profile("{" + TutorialDone + ",\"character\":\"ghostBear\",\"latestCharacterUsedToStartMatch\":\"ghostBear\","
			+ "\"latestSelectedStage\":\"moonStage\",\"powerupAtGameStart\":\"laser\",\"characters\":{\"bear\":{\"items\":{\"sword\":\"laserSword\"}}}}"));
		StartMatch();
		Assert.Contains(GameBoot.Log, l => l.Contains("game_starts") && l.Contains("[bear_used, bear]"));
		Assert.DoesNotContain(GameBoot.Log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
	}

	[Fact]
	public void AnUnreadableSaveStartsANewProfileInTheTutorial() {
		GameBoot.Start(GameBoot.Profile("{\"cash\":1000,\"isCompletedTutorial\":tr"));
		Assert.True(GameBoot.RunUntil(() => Match.HasInstance, 10));
		Assert.Contains(GameBoot.Log, l => l.StartsWith("Error") && l.Contains("unreadable save"));
		Assert.Contains("Log: Phantasm: Set coin_balance = 0", GameBoot.Log);
	}

	[Fact]
	public void ASavedQuestWithAnUnlockRuleKeepsTheProfileAcrossRestarts() {
		// "Reach wave 5 in Spooky Thicket" as an earlier version saved it, with the rule's DEFAULT_INT key.
		string profile = GameBoot.Profile("{" + TutorialDone + ",\"isUpgradesTutorialDone\":true,\"cash\":1000,\"quests\":{\"numQuest\":5,\"currentQuests\":[{\"config\":{\"index\":17,"
			+ "\"questType\":\"reachWave\",\"parameters\":[\"5\"],\"rewards\":[{\"tokens\":[1]}],\"mustCompleteOnStage\":\"spookyStage\",\"conditionals\":{\"stageUnlocked\":\"spookyStage\",\"DEFAULT_INT\":-1}},"
			+ "\"rewards\":{\"characterTokens\":1},\"currentAmount\":0,\"numInSet\":1}]}}");
		GameBoot.BootToMenu(profile);
		Click("Dojo");
		Click("Upgrade"); // saved: 900 coins

		GameBoot.BootToMenu(profile);
		Assert.DoesNotContain(GameBoot.Log, l => l.Contains("unreadable save"));
		Assert.Equal(900, MetaGame.Instance.cash);
		Assert.Contains(global::Quests.Instance.GetCurrentQuests(), q => q.data.config.conditionals.stageUnlocked == "spookyStage");
	}
}
