/*
 * Exercises engine-level helpers on their own: the SingletonBehaviour instance registry across
 * activation and end-of-frame destruction, MonoBehaviourList enumeration and clearing, and the
 * DataAntiCheating hash guard. Each test calls Engine.Reset on a new temporary folder first, and
 * destruction only takes effect when the test calls Engine.Frame itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EngineJobsTests {
	public class Probe : SingletonBehaviour<Probe> {}
	public class Piece : MonoBehaviour {}

	/// <summary>
	/// Each call creates a new empty temporary folder, which Engine.Reset uses as the profile
	/// folder.
	/// </summary>
	static string Fresh() => Directory.CreateTempSubdirectory("engine-jobs-").FullName;

	static List<string> Errors() {
		var errors = new List<string>();
		// Only Error-type lines are kept, so the singleton test can match on error text alone; the
		// handler stays subscribed afterwards.
		Application.logMessageReceived += (text, trace, type) => { if (type == LogType.Error) errors.Add(text); };
		return errors;
	}

	[Fact]
	public void SingletonIsTheAwakenedInstanceUntilItsObjectIsDestroyedAtFrameEnd() {
		Engine.Reset(Fresh());
		var go = new GameObject("probe");
		// Adding the component while inactive keeps it unregistered until activation, which is
		// when the instance is expected to appear.
		go.SetActive(false);
		Probe probe = go.AddComponent<Probe>();
		Assert.False(Probe.HasInstance);
		go.SetActive(true);
		Assert.Same(probe, Probe.Instance);
		UnityEngine.Object.Destroy(go);
		// Destroy is deferred: the instance stays registered until Engine.Frame carries out the
		// destruction, after which Unity's null comparison reports the component as gone.
		Assert.True(Probe.HasInstance);
		Engine.Frame();
		Assert.False(Probe.HasInstance);
		Assert.True(probe == null);
	}

	[Fact]
	public void SingletonReportsAMissingOrSecondInstanceAndTheSecondTakesOver() {
		Engine.Reset(Fresh());
		List<string> errors = Errors();
		// With no instance registered, Instance returns null and logs an error instead of
		// throwing.
		Assert.Null(Probe.Instance);
		Assert.Contains(errors, e => e.StartsWith("expected instance of"));
		Probe first = new GameObject("first").AddComponent<Probe>();
		Probe second = new GameObject("second").AddComponent<Probe>();
		// A second Awake logs an error and replaces the registered instance, so the newest one
		// wins.
		Assert.Contains(errors, e => e.StartsWith("expected no other"));
		Assert.Same(second, Probe.Instance);
		UnityEngine.Object.Destroy(first.gameObject);
		Engine.Frame();
		// Destroying the replaced first object logs an error on destroy but leaves the second one
		// registered.
		Assert.Contains(errors, e => e.Contains("to be only T on destroy"));
		Assert.Same(second, Probe.Instance);
	}

	[Fact]
	public void MonoBehaviourListLoopsOverEveryElementEachTimeAndClearDestroysAtFrameEnd() {
		Engine.Reset(Fresh());
		var list = new MonoBehaviourList<Piece>();
		Piece a = new GameObject("a").AddComponent<Piece>(), b = new GameObject("b").AddComponent<Piece>();
		list.Add(a);
		list.Add(b);
		for (int loop = 0; loop < 2; loop++) {
			var seen = new List<Piece>();
			foreach (Piece p in list) seen.Add(p);
			Assert.Equal(new[] { a, b }, seen);
		}
		// Leaving a loop early must not make the next loop skip elements.
		foreach (Piece p in list) break;
		var all = new List<Piece>();
		foreach (Piece p in list) all.Add(p);
		Assert.Equal(new[] { a, b }, all);
		// Clear empties the list at once but only schedules its elements' objects for destruction,
		// which happens at the next Engine.Frame.
		list.Clear();
		Assert.Equal(0, list.Count);
		Assert.True(a != null && b != null);
		Engine.Frame();
		Assert.True(a == null && b == null);
	}

	[Fact]
	public void AntiCheatingRejectsAValueChangedBehindItsBackAndThenRefusesEveryChange() {
		Engine.Reset(Fresh());
		FieldInfo flag = typeof(DataAntiCheating).GetField("isCheating", BindingFlags.NonPublic | BindingFlags.Static);
		try {
			int score = 0;
			DataAntiCheating guard = null;
			// The getter checks the guard before it returns, so the hash generator below reads the
			// value through a check.
			Func<int> guarded = () => { guard.CheckCheating("sc"); return score; };
			// The generator reads the guarded getter, as MatchStats does.
			guard = new DataAntiCheating("MS", () => guard.FastHash("k" + guarded()).ToString());
			// The setter runs through the guard, so the check right after is expected to find the
			// value of 10 consistent.
			guard.ModifyValue("sc", () => score = 10);
			guard.CheckCheating("sc", false);
			var other = new DataAntiCheating("Player", () => "constant");
			// Changing score without ModifyValue makes it disagree with what the guard recorded.
			score = 99;
			// The next ModifyValue finds the mismatch and throws with the guard name and "set_sc",
			// without running its setter, so score stays 99.
			Exception e = Assert.Throws<Exception>(() => guard.ModifyValue("sc", () => score = 5));
			Assert.Equal("MS tried to cheat: set_sc", e.Message);
			Assert.Equal(99, score);
			bool ran = false;
			// After a detection, another guard's setter does not run either.
			other.ModifyValue("x", () => ran = true);
			Assert.False(ran);
		} finally {
			// isCheating is static and outlives the test, so it is cleared here even if an assert
			// failed.
			flag.SetValue(null, false);
		}
	}
}
