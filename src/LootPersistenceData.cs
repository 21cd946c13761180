/*
 * Places stage loot within rectangular bounds. PositionMinMax holds the min and max corners along
 * with clamping and random-point helpers. LootStage spawns a configured count of each loot type at
 * random spots, plus a grid laid out from code strings, and falls back to the arena's default
 * bounds when its own are not set.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class PositionMinMax {
	public Vector2 min;
	public Vector2 max;

	public bool IsPointInsideBoundaries(Vector2 point) {
		return
			point.x >= min.x &&
			point.x <= max.x &&
			point.y >= min.y &&
			point.y <= max.y;
	}

	public Vector2 KeepWithinLimits(Vector2 point) {
		// Clamps each axis; with min (0,0) and max (5,5), the point (7,-2) becomes (5,0).
		point.x = Mathf.Max(Mathf.Min(point.x, max.x), min.x);
		point.y = Mathf.Max(Mathf.Min(point.y, max.y), min.y);
		return point;
	}

	public Vector2 GetRandomPosition() {
		return new Vector2(
			UnityEngine.Random.Range(min.x, max.x),
			UnityEngine.Random.Range(min.y, max.y));
	}
}

public class LootStage {
	/// <summary>
	/// Maps a loot type name to how many of it to spawn.
	/// </summary>
	public Dictionary<string, int> randomLoot;//forest: {coin: 500, chest: 2}
	public PositionMinMax randomLootLimits;
	/// <summary>
	/// Each string is one row; each character is a loot code, or '.' for an empty cell.
	/// </summary>
	public string[] structuredLoot;
	public PositionMinMax structuredLootLimits;
	public PositionMinMax seconds;

	public void CreateLoot(float _dissapear_time, Arena _arena) {
		if(randomLoot != null) {
			PositionMinMax limits = randomLootLimits != null ? randomLootLimits :  _arena.data.defaultRandomLootLimits;
			foreach(KeyValuePair<string, int> item in randomLoot) {
				for(int a=0; a<item.Value; ++a) {
					Vector2 _position = new Vector2(
						UnityEngine.Random.Range(limits.min.x, limits.max.x),
						UnityEngine.Random.Range(limits.min.y, limits.max.y)
					);
					Match.Instance.lootFactory.Create(item.Key, _dissapear_time, _position);
				}
			}
		}
		if(structuredLoot!=null) {
			PositionMinMax limits = structuredLootLimits != null ? structuredLootLimits :  _arena.data.defaultStructuredLootLimits;
			// Rows start at the top edge, max.y, and move downward.
			float _y = limits.max.y;
			foreach(string i in structuredLoot) {
				float _x = limits.min.x;
				for(int a=0; a<i.Length; ++a) {
					if(i[a] != '.') {
						Match.Instance.lootFactory.Create(Loot.getLootName(i[a]), _dissapear_time, new Vector2(_x,_y));
					}
					// Columns are evenly spaced across the width: a 5-character row over x 0 to 8
					// steps by 2, giving 0, 2, 4, 6, 8.
					_x += (limits.max.x-limits.min.x) / (i.Length-1);
				}
				// Rows step downward the same way, so the last row lands on min.y.
				_y += (limits.min.y-limits.max.y) / (structuredLoot.Length-1);
			}
		}
		// The appear sound plays even when nothing was spawned.
		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxLootAppear));
	}
}
