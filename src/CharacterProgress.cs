using System.Collections.Generic;

/// <summary>
/// One character's saved progress: skill levels by SkillTypes id (numTokens and isUnlocked
/// included) and the equipped customization item by CustomizeItemCategory name.
/// </summary>
public class CharacterProgress
{
	public Dictionary<string, int> skills = new Dictionary<string, int>();
	public Dictionary<string, string> items = new Dictionary<string, string>();
}
