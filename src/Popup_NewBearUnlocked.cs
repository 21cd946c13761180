/*
 * Builds the unlock popup for one character: Init looks up the character's data, translated
 * description and popup prefab, then passes them with a title and share text to the base Setup.
 * Callers can then wait on the returned popup with WaitForClick.
 */
using UnityEngine;
using UnityEngine.UI;

public class Popup_NewBearUnlocked : Popup_NewSomething
{
		public static Popup_NewBearUnlocked InstantiateScreen (string characterName)
		{
		Popup_NewBearUnlocked popup = UIManager.Instance.InstantiateOnScreensContainer ("Prefabs/UI/Popup_UnlockedNewBear").GetComponent<Popup_NewBearUnlocked> ();
			popup.Init (characterName);
			return popup;
		}
	
		void Init (string characterName)
		{
				PlayerData pd = ConfigData.Instance.GetCharacterData(characterName);
			
				string bearName = pd.name;
				string bearDescription = Translator.Instance.TranslateDictionaryElement (Translator.TranslatorDictionaryKeys.CharacterDescription, characterName);
				GameResourceName bearGameResource = GameResources.Instance.GetGameResourceEnumByName (pd.popupPrefab);
			
				string title = Translator.Instance.Translate (Translator.TranslatorKeys.ShrineBearUnlockedTitle);
				string shareText = Translator.Instance.Translate(Translator.TranslatorKeys.NewBearUnlockedShare, bearName);
				// No stage name is passed, so Setup leaves the stage label as it is.
				Setup(title, bearName, bearDescription, bearGameResource, null, shareText);
				
		}
}
