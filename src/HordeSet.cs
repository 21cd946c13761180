using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A formation of enemies that appear together and move as one. Rows of enemy codes ('.' = empty)
/// are laid out spacing apart from initPosition; once every member has appeared the formation
/// goes through positions in order at speed, then breaks up and each member moves on its own.
/// </summary>
public class HordeSet {
	public string[] enemies;
	public Vector2 initPosition;
	public float spacing = 1;
	public Vector2[] positions;
	public float speed;
	public bool keepInArena;

	public int numEnemiesStillSummoining;

	private List<Enemy> members = new List<Enemy>();
	private int nextPosition;
	private Vector2 currentPosition;
	private float nextMoveTime;

	public static void ValidateData(HordeSet set) {
		if (set.enemies == null || set.enemies.Length == 0) {
			throw new Exception("missing enemies");
		}
		foreach (string row in set.enemies) {
			foreach (char code in row) {
				if (code != '.' && Enemy.getEnemyName(code) == null) {
					throw new Exception("unknown enemy code '" + code + "'");
				}
			}
		}
		if (set.positions != null && set.speed <= 0) {
			throw new Exception("speed <= 0");
		}
	}

	public void Spawn() {
		members.Clear();
		numEnemiesStillSummoining = 0;
		nextPosition = 0;
		nextMoveTime = 0;
		currentPosition = initPosition;
		int hordeSetNum = 0;
		for (int row = 0; row < enemies.Length; row++) {
			for (int column = 0; column < enemies[row].Length; column++) {
				if (enemies[row][column] != '.') {
					Vector2 position = initPosition + new Vector2(column, -row) * spacing;
					Match.Instance.enemyFactory.Create(Enemy.getEnemyName(enemies[row][column]), position, 0, this, hordeSetNum++);
				}
			}
		}
	}

	public void AddEnemy(Enemy e) {
		members.Add(e);
	}

	public void RemoveEnemy(Enemy e) {
		members.Remove(e);
	}

	/// <summary>
	/// Each leg takes the time the formation needs to cover it, whatever happens to its members.
	/// </summary>
	public void Update() {
		if (numEnemiesStillSummoining > 0 || members.Count == 0 || Time.time < nextMoveTime) {
			return;
		}
		if (positions == null || nextPosition >= positions.Length) {
			foreach (Enemy e in members.ToArray()) {
				e.RemoveFromHordeSet();
			}
			return;
		}
		Vector2 destination = positions[nextPosition++];
		foreach (Enemy e in members) {
			e.HordeSetMoveTo(destination, speed, keepInArena);
		}
		nextMoveTime = Time.time + Vector2.Distance(currentPosition, destination) / speed;
		currentPosition = destination;
	}
}
