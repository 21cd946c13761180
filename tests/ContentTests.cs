using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The game's content as it boots: the language files, the quests of quests.bytes and the config validators.</summary>
public class ContentTests {
	/// <summary>The error lines the Done-when of the content forbids.</summary>
	static List<string> Faults() => GameBoot.Log.Where(l => !l.StartsWith("Log:")
		&& Regex.IsMatch(l, "missing|undefined|cant find", RegexOptions.IgnoreCase)).ToList();

	/// <summary>Boots a fresh profile once, marks the tutorial and the first-play popup done, and boots it again into the menu.</summary>
	static void StartInMenu() {
		// The flags are set on the first boot's MetaGame before the second Start on the same
		// profile folder; the RunUntil below fails the test if the menu never comes.
		string profile = GameBoot.StartInTutorial();
		MetaGame.Instance.IsCompletedTutorial = true;
		MetaGame.Instance.IsFirstPlayDone = true;
		GameBoot.Start(profile);
		Assert.True(GameBoot.RunUntil(() => MainMenuUI.HasInstance));
	}

	[Fact]
	public void AFreshBootLoadsEveryLanguageFileAndLogsNoMissingUndefinedOrCantFindError() {
		GameBoot.StartInTutorial();
		// Five seconds of game time pass before the log is read.
		GameBoot.Device("wait 5");
		Assert.Empty(Faults());
	}

	[Fact]
	public void EachLanguageChosenInTheOptionsRewritesTheOptionsTexts() {
		StartInMenu();
		GameBoot.Device("click optionsButton");
		GameBoot.Device("wait 0.5");
		GameBoot.Device("click languageButton");
		GameBoot.Device("wait 0.5");
		// Each match is a plain "[button] \"title\"" line of the dump, so the language menu must
		// show exactly one such button for every Translator.Language value.
		List<string> titles = Regex.Matches(GameBoot.Device("screen"), "\\[button\\] \"(.+)\"").Select(m => m.Groups[1].Value).ToList();
		Assert.Equal(Enum.GetValues<Translator.Language>().Length, titles.Count);
		var screens = new List<string>();
		try {
			// English, the fresh profile's language, comes last.
			foreach (string title in titles.Skip(1).Append(titles[0])) {
				// For titles A, B and C, the clicks go B, C, then A.
				GameBoot.Device("click " + title);
				GameBoot.Device("wait 0.5");
				string screen = GameBoot.Device("screen");
				// Drops the dump's first line, the header with the time (as "--- screen at 5.00
				// s"), so only the texts are compared.
				screens.Add(screen.Substring(screen.IndexOf('\n') + 1));
				// Reopens the language menu for the next title.
				GameBoot.Device("click languageButton");
				GameBoot.Device("wait 0.5");
			}
		} finally {
			// Runs even after a failed click, so later tests start in English.
			Translator.Instance.language = Translator.Language.english;
		}
		Assert.All(screens, s => Assert.Contains("[OptionsUI", s));
		// Two languages that leave the options texts the same would make this fail.
		Assert.Equal(titles.Count, screens.Distinct().Count());
		Assert.DoesNotContain(screens, s => s.Contains("undefined"));
		Assert.Empty(Faults());
	}

	/// <summary>An enemy of that type dies as the enemy factory makes it: its shared data carries the type.</summary>
	static void Kill(string type, eHurtType hurt) {
		EnemyData data = ConfigData.Instance.data.enemyTypes[type];
		data.realType = type;
		Enemy.OnEnemyKilled(data, hurt);
	}

	static void Collect(string type) {
		LootData data = ConfigData.Instance.data.lootTypes[type];
		data.type = type;
		Loot.OnLootCollected(data);
	}

	/// <summary>Each quest type's own event, raised as the game raises it, given the quest's parameters.</summary>
	static readonly Dictionary<QuestTypes, Action<string[]>> ownEvent = new Dictionary<QuestTypes, Action<string[]>> {
		[QuestTypes.killEnemies] = p => Kill("grunt", eHurtType.slash),
		[QuestTypes.killEnemiesOfType] = p => Kill(p[1], eHurtType.slash),
		[QuestTypes.killEnemiesWhileUsingPowerup] = p => {
			// Grants the power-up named by the quest's second parameter before the kill, so the
			// kill happens while it is held.
			Match.Instance.player.powerUpsController.AddPowerUp(Enum.Parse<PowerUpType>(p[1]), 5);
			Kill("grunt", eHurtType.slash);
		},
		[QuestTypes.killEnemiesUsingFinalAttack] = p => Kill("grunt", eHurtType.finalAttackObject),
		[QuestTypes.completeGames] = p => MetaGame.Instance.numGamesCompleted++,
		[QuestTypes.score] = p => MatchStats.OnChangeScore(int.Parse(p[0]), 10),
		[QuestTypes.collectLoot] = p => Collect("coin"),
		[QuestTypes.collectLootOfType] = p => Collect(p[1]),
		[QuestTypes.getCombosOfSize] = p => MatchStats.OnComboIncrease(int.Parse(p[1])),
		[QuestTypes.usePaidShrine] = p => ShrineUI.OnShrinePay(MetaGame.Instance.shrineDonationCost),
		[QuestTypes.upgradeSkills] = p => StoreItemUI.OnBearUpgrade("bear", "swordSize", 2, 100),
		[QuestTypes.upgradeSkillsOfType] = p => StoreItemUI.OnBearUpgrade("bear", p[1], 2, 100),
		[QuestTypes.earnPoints] = p => MatchStats.OnChangeScore(int.Parse(p[0]), int.Parse(p[0])),
		[QuestTypes.reachWave] = p => MatchStats.OnNumWaveIncrease(int.Parse(p[0])),
	};

	/// <summary>Quest types that one event with the whole amount completes; the others count one per event.</summary>
	static readonly QuestTypes[] reachedAtOnce = { QuestTypes.score, QuestTypes.earnPoints, QuestTypes.reachWave };

	[Fact]
	public void AQuestOfEachTypeInQuestsBytesProgressesFromItsOwnEventUntilComplete() {
		StartInMenu();
		// The events reach into Match.Instance (the player's power-ups), so a match must be
		// playing first.
		Match.InstantiateNewMatch(StageManager.StageGroup.main, true, null);
		Assert.True(GameBoot.RunUntil(() => Match.Instance.isPlaying));
		QuestConfig[] configs = ConfigData.Instance.data.initialQuests.SelectMany(set => set).Concat(ConfigData.Instance.data.randomQuests)
			.Where(c => c.mustCompleteOnStage == null).ToArray();
		foreach (QuestTypes type in Enum.GetValues<QuestTypes>()) {
			// Matches the questType string to the enum name; a type with no quest fails the test.
			QuestConfig config = configs.FirstOrDefault(c => c.questType == type.ToString());
			Assert.True(config != null, type + " has no quest in quests.bytes");
			// As Quests builds a quest from its config.
			QuestBase quest = QuestFactory.Create(config);
			quest.data.config = config;
			quest.Init();
			try {
				// Counted types need parameters[0] events: with ["5", "archer"], four events are
				// checked at amounts 1 to 4, and the fifth must complete it.
				int events = reachedAtOnce.Contains(type) ? 1 : int.Parse(config.parameters[0]);
				for (int i = 1; i < events; i++) {
					ownEvent[type](config.parameters);
					// The type sits in the tuple so a failure names the quest.
					Assert.Equal((type, i, false), (type, quest.data.currentAmount, quest.data.completed));
				}
				ownEvent[type](config.parameters);
				Assert.True(quest.data.completed, type + " did not complete from its event");
			} finally {
				// Runs even when an assertion fails, so an unfinished quest is deinitialized
				// before the next type's is built.
				if (!quest.data.completed) quest.Deinit();
			}
		}
	}

	[Fact]
	public void ABrokenEntryInEachValidatedConfigIsReportedAtBoot() {
		// The folder from NewProfile serves as a copy of the resources; kept holds the real path.
		string resources = GameBoot.NewProfile(), kept = Engine.ResourcesPath;
		// Every file is copied, so the only differences are the edits below.
		foreach (string file in Directory.GetFiles(kept, "*", SearchOption.AllDirectories)) {
			string copy = Path.Combine(resources, Path.GetRelativePath(kept, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		// file, text, broken text, what the validator logs
		var broken = new[] {
			("stages.bytes", "crystalCave: {arena: forest", "crystalCave: {arena: nowhere", "stage 'crystalCave':arena 'nowhere' is undefined"),
			("horde_types.bytes", "archers:\n  gates:\n    left:", "archers:\n  gates:\n    nowhere:", "horde type 'archers'"),
			("customization.bytes", "iconPrefab: menuSwordKatana", "iconPrefab: nothing", "katana: invalid iconPrefab: nothing"),
			("quests.bytes", "[\"5\", \"archer\"]", "[\"5\", \"nobody\"]", "Initial quest # 2: killEnemiesOfType"),
			("Languages/spanish.bytes", "\n  StageQuote:", "\n  StageQuotes:", "Dictionary spanish: missing dictionary key 'StageQuote'"),
		};
		foreach (var (file, text, bad, _) in broken) {
			string path = Path.Combine(resources, "Configs", file);
			string content = File.ReadAllText(path);
			// A config whose text has changed fails here instead of leaving the edit with nothing
			// to replace.
			Assert.Contains(text, content);
			// Replace changes every occurrence of the text in the file.
			File.WriteAllText(path, content.Replace(text, bad));
		}
		try {
			// The broken copy is used only for this boot; the finally block puts the real path
			// back.
			Engine.ResourcesPath = resources;
			string profile = GameBoot.NewProfile();
			// The saved language is Spanish, so the boot reads the edited spanish.bytes.
			File.WriteAllText(Path.Combine(profile, "PlayerPrefs.json"), "{\"language\":\"s:spanish\"}");
			GameBoot.Start(profile);
			// The boot must still reach a match despite the broken entries.
			Assert.True(GameBoot.RunUntil(() => Match.HasInstance));
		} finally {
			Engine.ResourcesPath = kept;
		}
		// Each report must appear in a line that starts with "Error:".
		foreach (var (file, _, _, report) in broken)
			Assert.True(GameBoot.Log.Any(l => l.StartsWith("Error:") && l.Contains(report)), "not reported: " + report);
		Assert.Equal(Translator.Language.spanish, Translator.Instance.language); // the saved language, though spanish.bytes lacks a section
	}
}
