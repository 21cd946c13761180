/*
 * Plays matches through device input as a player would: StartStageMatch gets past the tutorial,
 * restarts and clicks into the first wave, then helpers drag paths from the player and wait on
 * frames with GameBoot.RunUntil. The static properties read Match.Instance on each use, so they
 * follow a new match after a restart. Tests compare scoring, wave timing, continues with catch-up
 * waves, power-up drops and arena limits against the match's own data.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The match as the program starts it, played through the device's input.</summary>
public class MatchTests {
	static Match match => Match.Instance;
	static Player player => Match.Instance.player;
	static HordeManager hordes => Match.Instance.stageManager.hordeManager;

	/// <summary>Waits for the button as a player would, then clicks it once.</summary>
	static bool Click(string button) {
		// Waits a second before each of up to ten tries; it returns false instead of failing, so
		// callers can name the button in their assert.
		for (int i = 0; i < 10; i++) {
			GameBoot.Device("wait 1");
			if (GameBoot.Device("click " + button) == "") return true;
		}
		return false;
	}

	/// <summary>A fresh profile past the tutorial, from the main menu through the stage screen into the first wave.</summary>
	static void StartStageMatch(string secondCharacter = null) {
		// The tutorial match has to exist first so MetaGame is loaded for this profile.
		string profile = GameBoot.StartInTutorial();
		// Marks the tutorial done on the live MetaGame, so the restart below on the same profile
		// goes to the menu.
		MetaGame.Instance.IsCompletedTutorial = true;
		if (secondCharacter != null) MetaGame.Instance.AddManyCharacterTokens(secondCharacter, 100); // a second bear gives a continue
		// Same profile folder: a restart that keeps the changes made above.
		GameBoot.Start(profile);
		foreach (string button in new[] { "Play", "continueButton", "Go!", "startButton" })
			Assert.True(Click(button), button);
		Assert.True(GameBoot.RunUntil(() => match.isPlaying));
	}

	static List<Enemy> Enemies() {
		var list = new List<Enemy>();
		// Copies the factory's elements so callers can filter and sort them while later frames
		// run.
		foreach (Enemy e in match.enemyFactory.elements) list.Add(e);
		return list;
	}

	/// <summary>
	/// Skips dead enemies and those still summoning; returns null when none is left.
	/// </summary>
	static Enemy NearestHittable() => Enemies().Where(e => e.health > 0 && !e.IsSummoining())
		.OrderBy(e => Vector2.Distance(e.transform.position, player.transform.position)).FirstOrDefault();

	/// <summary>
	/// Invariant culture keeps the decimal point a dot in the device command whatever the machine's
	/// locale.
	/// </summary>
	static void Drag(params Vector2[] points) =>
		GameBoot.Device("drag " + string.Join(" ", points.Select(p => p.x.ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture))));

	/// <summary>Draws from the player through the point and 2 units beyond it.</summary>
	static void SlashThrough(Vector2 target) {
		Vector2 from = player.transform.position;
		// Going 2 units past the target carries the sword through it; from (0,0) to (3,4) the
		// direction is (0.6,0.8) and the path ends at (4.2,5.6).
		Drag(from, target, target + (target - from).normalized * 2);
	}

	/// <summary>Lets the enemies take the player's lives, clicking restart and the given buttons, until done holds.</summary>
	static void LoseLivesUntil(System.Func<bool> done, params string[] buttons) {
		player.invincible = false;
		for (int i = 0; i < 100 && !done(); i++) {
			// Prepend makes restart the first try; All stops at the first click that lands, so it
			// waits only when every button is missing.
			if (buttons.Prepend("restartButtonButton").All(b => GameBoot.Device("click " + b) != ""))
				GameBoot.Device("wait 1");
		}
		Assert.True(done());
	}

	[Fact]
	public void TutorialMatchEndsMarksTheTutorialDoneAndOpensTheMainMenu() {
		GameBoot.StartInTutorial();
		Assert.True(Click("Next"));
		Assert.True(Click("Let's go!"));
		Assert.True(GameBoot.RunUntil(() => match.isPlaying));
		for (int i = 0; i < 200 && Match.HasInstance; i++) {
			// Each half second it slashes the nearest hittable enemy, else any loot, else tries
			// restart; 200 rounds bound the run.
			Component target = match.isPlaying ? NearestHittable() : null;
			if (target == null && match.isPlaying) target = Object.FindObjectsOfType(typeof(Loot)).Cast<Loot>().FirstOrDefault();
			if (target != null) SlashThrough(target.transform.position);
			else GameBoot.Device("click restartButtonButton");
			GameBoot.Device("wait 0.5");
		}
		Assert.False(Match.HasInstance);
		Assert.True(GameBoot.RunUntil(() => MainMenuUI.HasInstance, 5));
		Assert.True(MetaGame.Instance.IsCompletedTutorial);
	}

	[Fact]
	public void ADrawnPathCarriesTheSwordThroughAnEnemyKillsItAndScores() {
		StartStageMatch();
		Assert.True(GameBoot.RunUntil(() => NearestHittable() != null, 5));
		Enemy enemy = NearestHittable();
		int points = enemy.data.points;
		SlashThrough(enemy.transform.position);
		Assert.True(GameBoot.RunUntil(() => enemy == null, 3));
		// The kill is counted on the player at once, while the score is read after a second.
		Assert.Equal(1, player.numEnemiesKilled);
		GameBoot.Device("wait 1");
		Assert.Equal(points, match.matchStats.score);
		Assert.Contains("\"Score " + points + "\"", GameBoot.Device("screen"));
	}

	[Fact]
	public void AFormationMemberHitAsItAppearsStillLetsTheFormationMove() {
		StartStageMatch();
		player.invincible = true;
		hordes.StartHorde("invaders");
		Assert.True(GameBoot.RunUntil(() => Enemies().Any(e => e.hordeSet != null && !e.IsSummoining()), 5));
		List<Enemy> formation = Enemies().Where(e => e.hordeSet != null).ToList();
		// Hurt returns true: the member can be hit while it appears, yet the check below needs the
		// next member to move.
		Assert.True(formation[0].Hurt(eHurtType.slash, 1, true)); // hittable, not yet free to move
		Vector2 start = formation[1].transform.position;
		GameBoot.Device("wait 3");
		Assert.NotEqual(start, (Vector2)formation[1].transform.position);
	}

	[Fact]
	public void AFinalAttackOfBulletsWithoutAnAnimationPutsTheTimeScaleBack() {
		StartStageMatch();
		player.invincible = true;
		// A final attack made only of one bullet with a 0.5 slow-motion speed, so the test sees
		// whether the scale comes back.
		player.data.finalAttackBullets = new[] { new[] { "spiritBlade" } };
		player.data.finalAttackSlowMotionSpeed = new[] { 0.5f };
		MetaGame.Instance.SetCharacterSkill(MetaGame.Instance.character, SkillTypes.finalSwordSize, 1);
		Vector2 from = player.transform.position;
		// A zigzag of 32 points, x alternating -0.4 and +0.4, climbing 0.1 per point to 3.1 units
		// above the player.
		Drag(Enumerable.Range(0, 32).Select(i => from + new Vector2(i % 2 == 0 ? -0.4f : 0.4f, i * 0.1f)).ToArray());
		Assert.True(GameBoot.RunUntil(() => Object.FindObjectsOfType(typeof(Bullet)).Length > 0, 20)); // the final attack's blade
		// Slow motion was 0.5, yet timeScale must be back at 1 once the blade exists.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void AWaveEndsWhenItsTimeRunsOutAndTheNextBegins() {
		StartStageMatch();
		player.invincible = true;
		float start = hordes.hordeStartTime, seconds = hordes.data.seconds;
		// hordeIndex counts from 0 while numWave counts from 1, so index 1 is wave 2.
		Assert.True(GameBoot.RunUntil(() => hordes.hordeIndex == 1, seconds + 1));
		Assert.True(Time.time - start >= seconds);
		Assert.Equal(2, match.matchStats.numWave);
		Assert.True(hordes.currentHordeStartedDuringPreviousHorde);
		Assert.Contains("\"Wave 2\"", GameBoot.Device("screen"));
	}

	[Fact]
	public void LosingTheLastLifeEndsTheMatchWithItsCoinsAdded() {
		StartStageMatch();
		Assert.True(GameBoot.RunUntil(() => NearestHittable() != null, 5));
		SlashThrough(NearestHittable().transform.position);
		Assert.True(GameBoot.RunUntil(() => match.matchStats.score > 0, 3));
		// Cash is read before losing, so the difference is only the match's payout.
		int cash = MetaGame.Instance.cash, score = match.matchStats.score;
		LoseLivesUntil(() => GameEndStatsUI.HasInstance, "gameOverButtonButton");
		Assert.False(Match.HasInstance);
		// The payout is PointsToCoins of the score, which losing does not change.
		Assert.Equal(cash + MetaGame.Instance.PointsToCoins(score), MetaGame.Instance.cash);
	}

	[Fact]
	public void AContinuePlaysTheWavesCatchupWavesFirstWithDoubledPointsWhileTheVengeanceLasts() {
		// A second bear lets a continue be offered after the lives run out.
		StartStageMatch("smallNinja");
		player.invincible = true;
		Assert.True(GameBoot.RunUntil(() => hordes.hordeIndex == 2, 70));
		HordeData wave = hordes.data;
		Assert.NotEmpty(wave.catchupWaves);
		LoseLivesUntil(() => GameContinueUI.HasInstance);
		Assert.True(Click("continueButton")); // picks a bear that has not fallen yet
		// The second click starts play again.
		Assert.True(Click("continueButton"));
		Assert.True(GameBoot.RunUntil(() => match.isPlaying, 5));
		// After the continue the same wave index plays its catch-up waves first.
		Assert.True(hordes.isCatchupWaves);
		Assert.Equal(2, hordes.hordeIndex);
		Assert.Contains(wave.catchupWaves[0].latestHordeTypeName, wave.catchupWaves[0].possibleHordeTypes);
		Assert.True(GameBoot.RunUntil(() => NearestHittable() != null, 5));
		int score = match.matchStats.score, points = NearestHittable().data.points;
		SlashThrough(NearestHittable().transform.position);
		GameBoot.Device("wait 2");
		// Points are doubled during the vengeance: a 10-point enemy adds 20.
		Assert.Equal(score + 2 * points, match.matchStats.score);
		// LoseLivesUntil turned invincibility off.
		player.invincible = true;
		// The catch-up wave must end within its configured seconds plus one.
		Assert.True(GameBoot.RunUntil(() => !hordes.isCatchupWaves, wave.catchupWaves[0].seconds + 1));
		Assert.Equal(2, hordes.hordeIndex);
		Assert.Contains(wave.latestHordeTypeName, wave.possibleHordeTypes);
		// Catch-up done, the wave number moves on to 3 while hordeIndex stays 2.
		Assert.Equal(3, match.matchStats.numWave);
	}

	static int DrawnOverEnemies(params Vector2[] points) {
		// Waits for any earlier path to end, so the drag starts a new path whose count is then
		// read.
		Assert.True(GameBoot.RunUntil(() => !player.isExecuting, 5));
		Drag(points);
		Assert.True(player.isExecuting);
		return match.playerController.GetCurrentExecutingPath().numDrawOverEnemies;
	}

	[Fact]
	public void APathDrawnOverAnEnemyInTheEarlyWavesCountsItsNodesTooCloseToEnemies() {
		StartStageMatch();
		player.invincible = true;
		Assert.True(GameBoot.RunUntil(() => NearestHittable() != null, 5));
		Vector2 from = player.transform.position;
		// A straight 5-unit path is expected to pass over no enemy.
		Assert.Equal(0, DrawnOverEnemies(from, from + new Vector2(5, 0)));
		Assert.True(DrawnOverEnemies(player.transform.position, NearestHittable().transform.position) > 0);
		// From the configured wave on, the count stays 0 even for a path drawn straight at an
		// enemy.
		Assert.True(GameBoot.RunUntil(() => match.matchStats.numWave == ConfigData.Instance.data.tooCloseAlertMaxWave, 200));
		Assert.True(GameBoot.RunUntil(() => NearestHittable() != null, 10));
		Assert.Equal(0, DrawnOverEnemies(player.transform.position, NearestHittable().transform.position));
	}

	[Fact]
	public void AWavesPowerUpDropsAfterItsDelayAndTouchingItAppliesIt() {
		StartStageMatch();
		player.invincible = true;
		Assert.True(GameBoot.RunUntil(() => hordes.data.powerUps != null, 40));
		HordePowerUp drop = hordes.data.powerUps[0];
		float start = Time.time;
		// The drop is expected no sooner than afterSeconds and no later than a second after.
		Assert.True(GameBoot.RunUntil(() => Object.FindObjectsOfType(typeof(PowerUp)).Length > 0, drop.afterSeconds + 1));
		Assert.True(Time.time - start >= drop.afterSeconds);
		PowerUp powerUp = (PowerUp)Object.FindObjectsOfType(typeof(PowerUp))[0];
		Assert.Contains(powerUp.data.type, drop.possiblePowerUps);
		// The drop's type string is parsed to the enum the controller is asked about.
		PowerUpType type = (PowerUpType)System.Enum.Parse(typeof(PowerUpType), powerUp.data.type);
		SlashThrough(powerUp.transform.position);
		Assert.True(GameBoot.RunUntil(() => powerUp == null, 3));
		Assert.True(player.powerUpsController.HasPowerUp(type));
	}

	[Fact]
	public void EnemiesChasingThePlayerPastTheArenasEdgeStopAtIt() {
		StartStageMatch();
		player.invincible = true;
		float top = match.arena.data.defaultArenaLimits.max.y;
		Vector2 from = player.transform.position;
		// The player is dragged 1.5 units past the top edge.
		Drag(from, new Vector2(from.x, top + 1.5f));
		Assert.True(GameBoot.RunUntil(() => Enemies().Any(e => e.transform.position.y >= top), 20));
		GameBoot.Device("wait 3");
		Assert.True(player.transform.position.y > top);
		// The player stays beyond the edge while every enemy is held at or below it.
		Assert.All(Enemies(), e => Assert.True(e.transform.position.y <= top));
	}
}
