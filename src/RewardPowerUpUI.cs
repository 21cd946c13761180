/// <summary>
/// Shows a reward card for a power-up, filling the title, subtitle and detail text from the
/// power-up's localized name.
/// </summary>
public class RewardPowerUpUI : RewardBaseUI
{
	public void Init(string powerup)
	{
		ActivateChild(powerup);

		string powerupName = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.PowerUpName, powerup);
		titleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrinePowerupRewardTitle, powerupName);
		subtitleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrinePowerupRewardSubtitle);
		detailString = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineDetailPowerup, powerupName);
	}
}
