using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reward coins UI used in Quest Reward UI, which is shown when a user collects quest rewards.
/// </summary>
public class RewardCoinsUI : MonoBehaviour {
	public Text titleText;
	
	public void Init(int coins) {
		// "n0" adds group separators with no decimals, for example 12500 becomes "12,500" in an
		// English culture.
		titleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineCoinsRewardTitle, coins.ToString("n0"));
	}
}
