using UnityEngine;

/// <summary>
/// One arena of arenas.bytes: where the player starts, the limits that keep enemies, loot and
/// power-ups on the field, and the art Arena lays out.
/// </summary>
public class ArenaData {
	public Vector2 playerInitPos;
	public PositionMinMax defaultArenaLimits;
	public PositionMinMax defaultRandomPowerUpLimits;
	public float minDistanceToPowerUp;
	public PositionMinMax defaultRandomLootLimits;
	public PositionMinMax defaultStructuredLootLimits;
	/// <summary>
	/// Null for a normal arena; otherwise the stage every match in this arena plays.
	/// </summary>
	public string forceSpecialStageName;
	public string background;
	public string[] decorations;
	public int numDecorations;
}
