/*
 * Builds the highest-wave popup: it reads the current match's wave and stage, looks up the share
 * of players that wave beats, and passes a title, the messages, a bear prefab, the stage name and
 * share text to Setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class Popup_NewHighestWave : Popup_NewSomething
{
		/// <summary>
		/// characterName only chooses which bear prefab the popup shows.
		/// </summary>
		public static Popup_NewHighestWave InstantiateScreen (string characterName)
		{
				Popup_NewHighestWave popup = UIManager.Instance.InstantiateOnScreensContainer ("Prefabs/UI/Popup_NewHighestWave").GetComponent<Popup_NewHighestWave> ();
				popup.Init (characterName);
				return popup;
		}
	
		void Init (string characterName)
		{ 
				int wave = Match.Instance.matchStats.numWave;
				int[] percentages = ConfigData.Instance.GetStageData (Match.Instance.matchStats.stage).percentageOfUsersPerMaxWave;
				// Indexed by wave and capped at the last entry: with 5 entries, wave 2 reads
				// percentages[2] and wave 7 reads percentages[4].
				int percentilSurpased = wave >= percentages.Length ? percentages [percentages.Length - 1] : percentages [wave];
			
				string title = Translator.Instance.Translate (Translator.TranslatorKeys.NewHighestWaveTitle);
				string waveReachedMsg = Translator.Instance.Translate (Translator.TranslatorKeys.NewHighestWaveSubtitle, wave.ToString ());
				string percentilMsg = Translator.Instance.Translate (Translator.TranslatorKeys.NewHighestWavePercentage, percentilSurpased.ToString ());
				string stageName = Translator.Instance.TranslateDictionaryElement (Translator.TranslatorDictionaryKeys.StageName, Match.Instance.matchStats.stage);
			
			
				PlayerData pd = ConfigData.Instance.GetCharacterData (characterName);
				GameResourceName bearGameResource = GameResources.Instance.GetGameResourceEnumByName (pd.popupPrefab);
			
				// The share text uses the same percentage and the translated stage name as the
				// popup.
				string shareText = Translator.Instance.Translate (Translator.TranslatorKeys.NewHighestWaveShare, percentilSurpased.ToString (), stageName);
				Setup (title, waveReachedMsg, percentilMsg, bearGameResource, stageName, shareText);
		}
}
