/*
 * Fills a carousel with one StageItemUI for each stage marked showInMenu, bracketed by two padding
 * elements. The padding is sized so the first and last items can sit in the centre. The carousel's
 * events drive the item animations and report the chosen stage name. On open it centres on a newly
 * unlocked stage, which gets a celebration, or else on the last selected stage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class StageSelectUI : MonoBehaviour 
{
	public System.Action<string> OnItemChanged;

	List<StageItemUI> allStageItemsUI = new List<StageItemUI>();

	public GameObject itemsContainer;

	public CarouselScroll carouselScroll;

	StageItemUI currentSelectedItem;

	public void AddItems()
	{
		GameObject itemSelectPadding = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/ItemSelectPaddingUI", itemsContainer.transform);
		int itemWidth             = 0;
		int indexOfNameToHighlight  = 0;
		string stageToHighlight       = string.Empty;

		// The newly unlocked stage key is read once and deleted, so the celebration only happens
		// on the first visit.
		if (PlayerPrefs.HasKey(StageManager.NEW_STAGE_UNLOCKED))
		{
			stageToHighlight = PlayerPrefs.GetString(StageManager.NEW_STAGE_UNLOCKED);
			PlayerPrefs.DeleteKey(StageManager.NEW_STAGE_UNLOCKED);
		}

		foreach(var item in ConfigData.Instance.data.stages)
		{
			StageData stageData = item.Value;

			// Skip if not supposed to show in menu
			if (!stageData.showInMenu)
			{
				continue;
			}

			StageItemUI stageItemUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/StageItemUI", itemsContainer.transform).GetComponent<StageItemUI>();
			itemWidth = (int)stageItemUI.GetComponent<LayoutElement>().preferredWidth;
			stageItemUI.Init(item.Key, item.Value);
			stageItemUI.OnItemClick += OnItemClick;
			allStageItemsUI.Add(stageItemUI);

			// When a new unlock is pending, the last selected stage is ignored. If no name
			// matches, index 0 is used.
			if (stageToHighlight != string.Empty)
			{
				if (item.Key == stageToHighlight)
				{
					indexOfNameToHighlight = allStageItemsUI.Count - 1;
					stageItemUI.forceCelebration = true;
				}
			}
			else if (item.Key == MetaGame.Instance.LatestSelectedStage)
			{
				indexOfNameToHighlight = allStageItemsUI.Count - 1;
			}
		}

		GameObject itemSelectPaddingEnd = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/ItemSelectPaddingUI", itemsContainer.transform);

		carouselScroll.OnHighlightChanged += OnHighlightChanged;
		carouselScroll.OnSelectionChanged += OnSelectionChanged;

		CanvasScaler scaler = GetComponentInParent<CanvasScaler>();
		var referenceResolution = scaler.referenceResolution;
		// For example, a reference width of 800, items 200 wide and spacing of 20 give 280.
		float halfWidth = referenceResolution.x / 2 - itemWidth / 2 - itemsContainer.GetComponent<HorizontalLayoutGroup>().spacing;
		float mul = ((float)Screen.width / Screen.height) / (referenceResolution.x / referenceResolution.y);
		// This scales the padding by how much wider the screen is than the reference, weighted by
		// the scaler's match setting. A screen twice as wide gives 2 at match 0 and 1.5 at match
		// 1.
		mul = (mul - 1) * (1 - scaler.matchWidthOrHeight / 2) + 1;
		itemSelectPadding.GetComponent<LayoutElement>().preferredWidth = halfWidth * mul;
		itemSelectPaddingEnd.GetComponent<LayoutElement>().preferredWidth = halfWidth * mul;

		StartCoroutine(ForceItemSelect(indexOfNameToHighlight, true));
	}

	public void RemoveItems()
	{
		foreach(Transform child in itemsContainer.transform)
		{
			Destroy(child.gameObject);
		}

		allStageItemsUI.Clear();
		carouselScroll.Reset();
	}

	IEnumerator ForceItemSelect(int forceItemSelect, bool instantMove)
	{
		// Waiting one frame lets the layout place the new items before the carousel centres on
		// one.
		yield return null;
		carouselScroll.CenterCarouselOnItem(forceItemSelect, instantMove);
	}

	void OnHighlightChanged(int newItem, int lastItem)
	{
		// A lastItem of -1 means nothing was highlighted before.
		if (lastItem != -1)
		{
			allStageItemsUI[lastItem].Deselect();
		}

		currentSelectedItem = allStageItemsUI[newItem];
		currentSelectedItem.Select();
	}

	void OnSelectionChanged(int newItem, int lastItem)
	{
		if (OnItemChanged != null)
		{
			OnItemChanged(allStageItemsUI[newItem].stageName);
		}

		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxDojoBearSwitch), 1, 1, 0, false, true);
	}

	private void OnItemClick(StageItemUI stageItemUI)
	{
		// The clicked item's position in the list is the index the carousel uses to select it.
		for (int i = 0; i < allStageItemsUI.Count; i++)
		{
			if (allStageItemsUI[i] == stageItemUI)
			{
				carouselScroll.SelectItem(i);
				break;
			}
		}
	}
}
