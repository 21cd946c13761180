// The mended calls of issue 4 where a wrong mend would change what a player meets.
using System;
using UnityEngine;
using Xunit;

public class SmallGapsTests {
	/// <summary>A tutorial match with a path drawn through the dummy; the hit lands while the bear runs it.</summary>
	static int DeathsFromDrawingOverEnemiesAfter(Action hit) {
		GameBoot.StartInTutorial();
		foreach (string move in new[] { "wait 5", "click Next", "click Let's go!" }) GameBoot.Device(move);
		Enemy dummy = null;
		GameBoot.RunUntil(() => { foreach (Enemy e in Match.Instance.enemyFactory.elements) dummy = e; return dummy != null; }, 10);
		Vector3 p = Match.Instance.player.transform.position, d = dummy.transform.position;
		GameBoot.Device(FormattableString.Invariant($"drag {p.x} {p.y} {d.x + 0.5f} {d.y} {d.x + 2} {d.y - 3}"));
		hit();
		GameBoot.Device("wait 0.2");
		Assert.True(Match.Instance.player.IsLiveLost);
		return Match.Instance.matchStats.numDeathsBecauseOfDrawingOverEnemy;
	}

	[Fact]
	public void OnlyAnEnemyWeaponHitCountsAsADeathFromDrawingOverAnEnemyNotABulletHit() {
		Assert.Equal(0, DeathsFromDrawingOverEnemiesAfter(() => Match.Instance.bulletFactory.Create("arrow", Match.Instance.player.transform.position)));
		Assert.Equal(1, DeathsFromDrawingOverEnemiesAfter(() =>
			Match.Instance.enemyFactory.Create("grunt", new Vector3(5, 5, 0), 0).WeaponHit(Match.Instance.player.GetComponent<Collider2D>())));
	}

	[Fact]
	public void TheFreeContinueButtonNamesTheBeatenBear() {
		string profile = GameBoot.StartInTutorial();
		GameBoot.Device("click Cheats - Manual Build");
		GameBoot.Device("click Skip all tutorials"); // also unlocks two more bears: two continues
		GameBoot.Start(profile);
		GameBoot.RunUntil(() => MainMenuUI.HasInstance);
		foreach (string move in new[] { "click Play", "wait 1", "click continueButton", "wait 1", "click startButton" }) GameBoot.Device(move);
		GameBoot.RunUntil(() => {
			if (Match.HasInstance && Match.Instance.player) Match.Instance.player.Hurt(1000, "test", true);
			return GameContinueUI.HasInstance;
		});
		GameBoot.Device("wait 1");
		Assert.Contains("[continueButton] \"Continue with Kodiak\"", GameBoot.Device("screen"));
	}
}
