/*
 * Turns skill type strings into localized titles and descriptions through the Translator
 * singleton, and enumerates six of the skill keys. Callers can iterate the enumerator and pass
 * each key to GetTitle and GetDescription. A type that matches no case yields an empty string
 * rather than an error.
 */
using System.Collections.Generic;

public class SkillTypes {
	private static Dictionary<string, int> tokenCounts;
	private static Dictionary<string, int> maxLevels;

	public const string moveSpeed = "moveSpeed";
	public const string attackSpeed = "attackSpeed";
	public const string swordSize = "swordSize";
	public const string finalSwordSize = "finalSwordSize";
	public const string initialHealth = "initialHealth";
	public const string thiefRadius = "thiefRadius";
	public const string numTokens = "numTokens";
	public const string isUnlocked = "isUnlocked";


	/// <summary>
	/// Builds a fresh six-key list on each call; numTokens and isUnlocked are left out, so loops
	/// over this enumerator never see them.
	/// </summary>
	public static System.Collections.IEnumerator GetEnumerator() {

		return new List<string>() { SkillTypes.moveSpeed, SkillTypes.attackSpeed, SkillTypes.swordSize, SkillTypes.finalSwordSize, SkillTypes.initialHealth, SkillTypes.thiefRadius }.GetEnumerator();
	}

	public static string GetTitle(string type, string characterName = "") {
		// Placeholder only: every case that reaches the final Translate call overwrites it first.
		Translator.TranslatorKeys key = Translator.TranslatorKeys.SkillMoveSpeed;

		switch(type) {
		case moveSpeed:
			key = Translator.TranslatorKeys.SkillMoveSpeed;
			break;
		case attackSpeed:
			key = Translator.TranslatorKeys.SkillAttackSpeed;
			break;
		case swordSize:
			key = Translator.TranslatorKeys.SkillSwordSize;
			break;
		case initialHealth:
			key = Translator.TranslatorKeys.SkillInitialHealth;	
			break;
		case thiefRadius:
			key = Translator.TranslatorKeys.SkillThiefRadius;
			break;
		case finalSwordSize:
			// An empty characterName gets the generic final-attack title; any other name is looked
			// up in the per-character dictionary instead.
			if(characterName == string.Empty) {
				key = Translator.TranslatorKeys.SkillFinalAttack;
			} else {
				return Translator.Instance.TranslateDictionaryElement (Translator.TranslatorDictionaryKeys.FinalAttackName, characterName);
			}
			break;
		default:
			return string.Empty;
		}

		return Translator.Instance.Translate (key);
	}

	public static string GetDescription(string type, string characterName, string parameter) {
		Translator.TranslatorKeys key = Translator.TranslatorKeys.SkillMoveSpeedDesc;

		switch(type) {
		case moveSpeed:
			key = Translator.TranslatorKeys.SkillMoveSpeedDesc;
			break;
		case attackSpeed:
			key = Translator.TranslatorKeys.SkillAttackSpeedDesc;
			break;
		case swordSize:
			key = Translator.TranslatorKeys.SkillSwordSizeDesc;
			break;
		case initialHealth:
			key = Translator.TranslatorKeys.SkillInitialHealthDesc;
			break;
		case thiefRadius:
			key = Translator.TranslatorKeys.SkillThiefRadiusDesc;
			break;
		case finalSwordSize:
			// Comes from the per-character dictionary, so parameter is ignored here, and an empty
			// characterName goes straight into that lookup.
			return Translator.Instance.TranslateDictionaryElement (Translator.TranslatorDictionaryKeys.FinalAttackDescription, characterName);
		default:
			return string.Empty;
		}

		// parameter is passed along with the key, unlike in GetTitle.
		return Translator.Instance.Translate (key, parameter);
	}
}
