/// <summary>
/// Shows a reward card for an item token. The title uses singular or plural wording from numTokens.
/// The subtitle and detail text depend on whether the item is already unlocked: an unlocked item
/// gets "collected all" wording, and a locked one shows how many tokens are collected, required and
/// still left.
/// </summary>
public class RewardItemTokenUI : RewardBaseUI
{
	public void Init(string itemToken, int numTokens)
	{
		ActivateChild(itemToken);

		// The localized item name is looked up once and reused in the title, subtitle and detail
		// strings.
		string itemName = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.ItemName, itemToken);
		titleText.text = Translator.Instance.Translate(numTokens == 1 ? Translator.TranslatorKeys.ShrineTokenRewardTitle : Translator.TranslatorKeys.ShrineManyTokensRewardTitle, itemName, numTokens.ToString());

		if (MetaGame.Instance.IsItemUnlocked(itemToken))
		{
			subtitleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineTokenRewardCollectedAll, itemName);
			detailString = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineDetailSwipeUnlocked, itemName);
		}
		else
		{
			CustomizeItemData itemData = ConfigData.Instance.GetItemData(itemToken);
			int tokensCollected = MetaGame.Instance.GetItemTokens(itemToken);
			int tokensRequired = itemData.numTokensToUnlock;
			subtitleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineTokenRewardCollectedSome, tokensCollected.ToString(), tokensRequired.ToString(), itemName);
			// ShrineUI adds the token before calling Init, so the count already includes this
			// reward. For example, 3 collected of 5 required leaves 2.
			int tokensLeft = tokensRequired - tokensCollected;
			detailString = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineDetailSwipe, itemName, tokensLeft.ToString());
		}
	}
}
