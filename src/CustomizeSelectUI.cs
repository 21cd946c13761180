/*
 * Fills the item carousel with cards of one category usable by the given character, between two
 * padding entries, and centers it on the item that character has equipped. AddItems subscribes to
 * the carousel events and RemoveItems destroys the cards, resets the carousel and unsubscribes, so
 * the two calls must alternate. Highlight events switch card visuals; selection events raise
 * OnItemChanged with the item name and play a switch sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomizeSelectUI : MonoBehaviour
{
	public System.Action<string> OnItemChanged;
	public GameObject itemsContainer;
	public CarouselScroll carouselScroll;
	List<CustomizeItemUI> allCustomizeItemsUI = new List<CustomizeItemUI>();
	CustomizeItemUI currentSelectedItem;

	public void AddItems(CustomizeItemCategory itemsType, string currentCharacter)
	{
		UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/ItemSelectPaddingUI", itemsContainer.transform);

		int forceItemSelect = 0;
		foreach (var item in ConfigData.Instance.data.customization)
		{
			CustomizeItemData customizeItemData = item.Value;
			// The category is matched by comparing the configured type string with the enum
			// member's name.
			if (customizeItemData.type != itemsType.ToString())
				continue;

			// A null list makes the item available to every character; otherwise the character
			// must be listed.
			if (customizeItemData.availableForCharacters != null)
			{
				if (Array.IndexOf<string>(customizeItemData.availableForCharacters, currentCharacter) == -1)
				{
					continue;
				}
			}

			CustomizeItemUI customizeItemUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/CustomizeItemUI", itemsContainer.transform).
				GetComponent<CustomizeItemUI>();
			customizeItemUI.Init(item.Key, item.Value);
			customizeItemUI.OnItemClick += OnItemClick;
			allCustomizeItemsUI.Add(customizeItemUI);

			// The equipped item is looked up for each card; if none matches, the first card (index
			// 0) is centered.
			if (item.Key == MetaGame.Instance.GetCharacterItem(MetaGame.Instance.character, itemsType))
			{
				forceItemSelect = allCustomizeItemsUI.Count - 1;
			}
		}

		UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/ItemSelectPaddingUI", itemsContainer.transform);
		carouselScroll.OnHighlightChanged += OnHighlightChanged;
		carouselScroll.OnSelectionChanged += OnSelectionChanged;

		StartCoroutine(ForceItemSelect(forceItemSelect, true));
	}

	public void RemoveItems()
	{
		foreach (Transform child in itemsContainer.transform)
		{
			// Destroy takes effect at the end of the frame, so the old children linger until then
			// while the list is cleared at once.
			GameObject.Destroy(child.gameObject);
		}

		allCustomizeItemsUI.Clear();
		carouselScroll.Reset();
		carouselScroll.OnHighlightChanged -= OnHighlightChanged;
		carouselScroll.OnSelectionChanged -= OnSelectionChanged;
	}

	IEnumerator ForceItemSelect(int forceItemSelect, bool instantMove)
	{
		// Waits one frame so centering runs after the frame in which the cards were created.
		yield return null;
		carouselScroll.CenterCarouselOnItem(forceItemSelect, instantMove);
	}

	void OnHighlightChanged(int newItem, int lastItem)
	{
		if (lastItem != -1)
			allCustomizeItemsUI[lastItem].Deselect();

		currentSelectedItem = allCustomizeItemsUI[newItem];
		currentSelectedItem.Select();
	}

	void OnSelectionChanged(int newItem, int lastItem)
	{
		if (OnItemChanged != null)
			OnItemChanged(allCustomizeItemsUI[newItem].itemName);

		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxDojoBearSwitch));
	}

	/// <summary>
	/// Finds the clicked card's index by reference and lets the carousel select it.
	/// </summary>
	void OnItemClick(CustomizeItemUI customizeItemUI)
	{
		for (int i = 0; i < allCustomizeItemsUI.Count; i++)
		{
			if (allCustomizeItemsUI[i] == customizeItemUI)
			{
				carouselScroll.SelectItem(i, false);
				break;
			}
		}
	}
}
