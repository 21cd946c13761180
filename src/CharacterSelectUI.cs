/*
 * Builds a carousel of character cards between two padding entries and keeps the carousel's
 * highlight and selection in step with those cards. Start creates one card per configured
 * character, remembers the index of the character stored in MetaGame, and subscribes to the
 * carousel's highlight and selection events. Highlight changes switch card visuals, and selection
 * changes raise OnCharacterChanged and play a switch sound. Card clicks and
 * ForceValidRandomCharacter only ask the carousel to select an index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterSelectUI : MonoBehaviour
{
	public System.Action<string> OnCharacterChanged;
	public GameObject charactersContainer;
	public CarouselScroll carouselScroll;
	/// <summary>
	/// Cards in creation order; indices received from the carousel are used directly as indices
	/// into this list, and the padding entries are never added to it.
	/// </summary>
	List<CharacterUI> allCharacterUI = new List<CharacterUI>();
	CharacterUI currentSelectedItem;

	void Start()
	{
		UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/CharacterSelectPaddingUI", charactersContainer.transform);

		// Stays 0, the first card, when the stored character matches none of the configured ones.
		int forceCharacterSelect = 0;
		foreach (var item in ConfigData.Instance.data.characters)
		{
			CharacterUI characterUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/CharacterUI", charactersContainer.transform).GetComponent<CharacterUI>();
			characterUI.Init(item.Key, item.Value);
			characterUI.OnCharacterClick += OnCharacterClick;
			allCharacterUI.Add(characterUI);

			if (item.Key == MetaGame.Instance.character)
			{
				// Count - 1 is the index of the card just added, e.g. the third card gives 2.
				forceCharacterSelect = allCharacterUI.Count - 1;
			}
		}

		UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/CharacterSelectPaddingUI", charactersContainer.transform);
		carouselScroll.OnHighlightChanged += OnHighlightChanged;
		carouselScroll.OnSelectionChanged += OnSelectionChanged;

		// Centering on the stored character jumps there at once (instantMove true) rather than
		// scrolling.
		StartCoroutine(ForceCharacterSelect(forceCharacterSelect, true));
	}

	public void ForceValidRandomCharacter()
	{
		// Collects the indices of selectable cards and picks one uniformly; with none selectable
		// the carousel is left untouched. E.g. selectable {0, 2, 3} and rand 1 selects card 2.
		List<int> validCharactersIdx = new List<int>();

		for (int i = 0; i < allCharacterUI.Count; i ++)
		{
			CharacterUI characterUI = allCharacterUI[i];
			if (MetaGame.Instance.IsCharacterSelectable(characterUI.characterName))
			{
				validCharactersIdx.Add(i);
			}
		}

		if (validCharactersIdx.Count > 0)
		{
			int rand = UnityEngine.Random.Range(0, validCharactersIdx.Count);
			int idx = validCharactersIdx[rand];
			carouselScroll.SelectItem(idx, false);
		}
	}

	public void ChangeCurrentCharacterSwordsGraphic()
	{
		// Acts on the card from the latest highlight event, which is null before the first one.
		currentSelectedItem.SetSwordsGraphic();
	}

	IEnumerator ForceCharacterSelect(int forceCharacterSelect, bool instantMove)
	{
		// Centering is delayed by one frame, so it runs after the frame in which the cards were
		// created.
		yield return null;
		carouselScroll.CenterCarouselOnItem(forceCharacterSelect, instantMove);
	}

	void OnHighlightChanged(int newItem, int lastItem)
	{
		// A lastItem of -1 means nothing was highlighted before, so there is no card to deselect.
		if (lastItem != -1)
			allCharacterUI[lastItem].Deselect();

		currentSelectedItem = allCharacterUI[newItem];
		currentSelectedItem.Select();
	}

	void OnSelectionChanged(int newItem, int lastItem)
	{
		if (OnCharacterChanged != null)
			OnCharacterChanged(allCharacterUI[newItem].characterName);

		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxDojoBearSwitch));
	}

	/// <summary>
	/// Finds the clicked card's index by reference and lets the carousel select it.
	/// </summary>
	void OnCharacterClick(CharacterUI characterUI)
	{
		for (int i = 0; i < allCharacterUI.Count; i++)
		{
			if (allCharacterUI[i] == characterUI)
			{
				carouselScroll.SelectItem(i, false);
				break;
			}
		}
	}
}
