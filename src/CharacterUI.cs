/*
 * A single character card. Init fills the texts, optionally loads the character's menu prefab
 * under imageContainer and takes its Animator, then picks an animation from MetaGame's unlocked
 * and selectable flags, showing token progress for locked characters. Select and Deselect show or
 * hide the title and description and only switch animation for unlocked, selectable characters, so
 * the "locked" and "defeated" poses stay put. SetSwordsGraphic copies the equipped sword item's
 * sprite onto the two sword children of the menu prefab.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CharacterUI : MonoBehaviour
{
	public Text titleText;
	public Text descriptionText;
	public Text requiredTokensText;
	public Animator characterAnimator;
	public Button fullAreaButton;
	public GameObject imageContainer;
	public string characterName { get; private set; }
	public System.Action<CharacterUI> OnCharacterClick;
	/// <summary>
	/// Read once in Init; it is not refreshed if the character is unlocked later.
	/// </summary>
	bool isUnlocked;

	public void Init(string characterName, PlayerData data)
	{
		titleText.text = data.name;
		titleText.gameObject.SetActive(false);
		descriptionText.text = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.CharacterDescription, characterName);
		descriptionText.gameObject.SetActive(false);
		this.characterName = characterName;

		fullAreaButton.onClick.AddListener(OnFullAreaButtonClick);

		// Without a menu prefab the inspector-assigned animator is kept and no sword sprite is
		// applied.
		if (data.menuPrefab != null)
		{
			GameObject menuPrefab = GameResources.Instance.CreateInstanceByName(data.menuPrefab);
			menuPrefab.transform.SetParent(imageContainer.transform, false);
			// The field is overwritten with the prefab's Animator, which may be null; later uses
			// check for that.
			characterAnimator = menuPrefab.GetComponent<Animator>();

			SetSwordsGraphic();
		}

		isUnlocked = MetaGame.Instance.IsCharacterUnlocked(characterName);

		if (isUnlocked)
		{
			requiredTokensText.text = string.Empty;

			if (characterAnimator != null)
			{
				// An unlocked character that is no longer selectable shows the "defeated" pose.
				if (!MetaGame.Instance.IsCharacterSelectable(characterName))
				{
					characterAnimator.Play("defeated");
				}
				else
				{
					characterAnimator.Play("deselected");
				}
			}
		}
		else
		{
			if (characterAnimator != null)
			{
				characterAnimator.Play("locked");
			}

			PlayerData characterData = ConfigData.Instance.GetCharacterData(characterName);
			// Current and required counts go to the translation as two arguments, e.g. 3 and 10.
			int currentTokens = MetaGame.Instance.GetCharacterSkill(characterName, "numTokens");
			int requiredTokens = characterData.numTokensToUnlock;
			requiredTokensText.text = Translator.Instance.Translate(Translator.TranslatorKeys.CharacterUIRequiredTokens, currentTokens.ToString(), requiredTokens.ToString());
		}
	}

	public void Select()
	{
		titleText.gameObject.SetActive(true);
		descriptionText.gameObject.SetActive(true);

		// isUnlocked is the value cached in Init, while selectability is checked live.
		if (characterAnimator != null && isUnlocked && MetaGame.Instance.IsCharacterSelectable(characterName))
		{
			characterAnimator.Play("selected");
		}
	}

	public void Deselect()
	{
		titleText.gameObject.SetActive(false);
		descriptionText.gameObject.SetActive(false);

		if (characterAnimator != null && isUnlocked && MetaGame.Instance.IsCharacterSelectable(characterName))
		{
			characterAnimator.Play("deselected");
		}
	}

	void OnFullAreaButtonClick()
	{
		if (OnCharacterClick != null)
			OnCharacterClick(this);
	}


	public void SetSwordsGraphic()
	{
		// With no sword equipped, or an item whose itemPrefab is empty, the sprites are left as
		// they are.
		string itemName = MetaGame.Instance.GetCharacterItem(characterName, CustomizeItemCategory.sword);

		if (itemName != null)
		{
			CustomizeItemData itemData = ConfigData.Instance.GetItemData(itemName);

			if (itemData.itemPrefab != string.Empty)
			{
				// The item prefab is created only to read its sprite and is destroyed right after.
				GameObject itemGo = GameResources.Instance.CreateInstanceByName(itemData.itemPrefab);
                Sprite newSprite = itemGo.GetComponent<SpriteRenderer>().sprite;
                GameObject.Destroy(itemGo);

                SetSwordSprite("MenuBearSwordLeft", newSprite);
				SetSwordSprite("MenuBearSwordRight", newSprite);
			}
		}
	}

	void SetSwordSprite(string childName, Sprite sprite)
	{
		// Needs characterAnimator to be set; a missing child or Image is skipped without error.
		Transform swordTr = characterAnimator.gameObject.transform.FindDeepChild(childName);
		if (swordTr != null)
		{
			Image image = swordTr.gameObject.GetComponentInChildren<Image>();
			if (image != null)
				image.sprite = sprite;
		}
	}
}
