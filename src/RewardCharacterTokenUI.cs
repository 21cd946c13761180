using UnityEngine;

/// <summary>
/// Reward character token UI.
/// </summary>
public class RewardCharacterTokenUI : RewardBaseUI {
	/// <summary>
	/// Sets the title, subtitle and details text.
	/// </summary> <param name="characterName">Character name.</param>
	/// <param name="numTokens">Number tokens to collect as a reward.</param>
	public void Init(string characterName, int numTokens) {
		PlayerData playerData = ConfigData.Instance.GetCharacterData(characterName);
		string characterPrettyName = playerData.name;
		string characterDescription = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.CharacterDescription, characterName);


		// Shows the token child whose name matches the character's token prefab.
		ActivateChild(playerData.tokenPrefab);


		// The key depends on the count so that 1 token and several tokens each read as proper
		// grammar.
		titleText.text = Translator.Instance.Translate(numTokens == 1 ? Translator.TranslatorKeys.ShrineTokenRewardTitle : Translator.TranslatorKeys.ShrineManyTokensRewardTitle,
		characterPrettyName, 
		numTokens.ToString());

		if(MetaGame.Instance.IsCharacterUnlocked(characterName)) {
			// The character is already unlocked
			subtitleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineTokenRewardCollectedAll, characterPrettyName);
			detailString = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineDetailCharacterUnlocked,
				characterPrettyName, characterDescription);
		} else {
			int currentTokensCharacter = MetaGame.Instance.GetCharacterSkill(characterName, "numTokens");
			int tokensNeededForCharacter = playerData.numTokensToUnlock;
			subtitleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineTokenRewardCollectedSome,
				currentTokensCharacter.ToString(),
				tokensNeededForCharacter.ToString(), characterPrettyName);
			
			// shows the tokens still missing for the character
			string missingTokenAmount = (tokensNeededForCharacter - currentTokensCharacter).ToString();
			detailString = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineDetailCharacter, 
				characterPrettyName, 
				missingTokenAmount, 
				characterDescription);
		}
	}
}
