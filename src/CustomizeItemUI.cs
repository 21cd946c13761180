/*
 * One item card in the customization carousel. Init sets the translated title, instantiates the
 * item's icon prefab under imageContainer, takes its Animator, and plays "deselected" or "locked"
 * from MetaGame's unlock state, showing token progress for locked items. Select and Deselect
 * toggle the title and switch animation only for unlocked items; clicks are reported through
 * OnItemClick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CustomizeItemUI : MonoBehaviour
{
	public Text titleText;
	public Text requiredTokensText;
	public Animator animator;
	public Button fullAreaButton;
	public GameObject imageContainer;
	public string itemName { get; private set; }
	public System.Action<CustomizeItemUI> OnItemClick;
	bool isUnlocked;

	public void Init(string itemName, CustomizeItemData data)
	{
		titleText.text = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.ItemName, itemName);
		titleText.gameObject.SetActive(false);
		this.itemName = itemName;

		fullAreaButton.onClick.AddListener(OnFullAreaButtonClick);

		GameObject iconPrefab = GameResources.Instance.CreateInstanceByName(data.iconPrefab);
		iconPrefab.transform.SetParent(imageContainer.transform, false);

		// Always replaced by the icon's Animator, which may be null; every use checks for that.
		animator = iconPrefab.GetComponent<Animator>();

		isUnlocked = MetaGame.Instance.IsItemUnlocked(itemName);

		if (isUnlocked)
		{
			requiredTokensText.text = string.Empty;

			if (animator != null)
			{
				animator.Play("deselected");
			}
		}
		else
		{
			if (animator != null)
			{
				animator.Play("locked");
			}

			CustomizeItemData itemData = ConfigData.Instance.GetItemData(itemName);
			int currentTokens = MetaGame.Instance.GetItemTokens(itemName);
			int requiredTokens = itemData.numTokensToUnlock;
			// Reuses the character token translation key, with the item's own token count and
			// unlock threshold.
			requiredTokensText.text = Translator.Instance.Translate(Translator.TranslatorKeys.CharacterUIRequiredTokens, currentTokens.ToString(), requiredTokens.ToString());
		}
	}

	public void Select()
	{
		titleText.gameObject.SetActive(true);

		// Both the flag cached in Init and a live unlock check must hold.
		if (animator != null && isUnlocked && MetaGame.Instance.IsItemUnlocked(itemName))
		{
			animator.Play("selected");
		}
	}

	public void Deselect()
	{
		titleText.gameObject.SetActive(false);

		if (animator != null && isUnlocked && MetaGame.Instance.IsItemUnlocked(itemName))
		{
			animator.Play("deselected");
		}
	}

	void OnFullAreaButtonClick()
	{
		if (OnItemClick != null)
			OnItemClick(this);
	}
}
