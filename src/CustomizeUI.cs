/*
 * Customize screen. Awake creates the character carousel and the item carousel in their
 * containers, one category button per CustomizeItemCategory value, and loads items for the
 * starting category. Choosing a character stores it in MetaGame and rebuilds the item list;
 * choosing a category rebuilds it for that category. An item is saved only when unlocked, and a
 * sword change refreshes the character card's sword sprites. The home button and the cancel action
 * both fade back to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomizeUI : SingletonBehaviour<CustomizeUI>
{
	public Button homeButton;
	public GameObject characterSelectContainer;
	CharacterSelectUI characterSelectUI;
	public GameObject itemSelectContainer;
	CustomizeSelectUI customizeSelectUI;
	public GameObject categorySelectContainer;
	/// <summary>
	/// Holds the enum's default value, zero, until a category button is pressed.
	/// </summary>
	CustomizeItemCategory itemsType;

	public static void InstantiateScreen()
	{
		UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/CustomizeUI");
	}

	public void RefreshUI()
	{
		RemoveItems();
		AddItems();
	}

	protected override void Awake()
	{
		base.Awake();

		homeButton.onClick.AddListener(HomeButtonClicked);
		// The same handler is removed from InputManager in HomeButtonClicked.
		InputManager.Instance.PushCancelAction(HomeButtonClicked, this);

		characterSelectUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/CharacterSelectUI", characterSelectContainer.transform).GetComponent<CharacterSelectUI>();
		characterSelectUI.OnCharacterChanged += OnCharacterChanged;

		customizeSelectUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/CustomizeSelectUI", itemSelectContainer.transform).GetComponent<CustomizeSelectUI>();
		customizeSelectUI.OnItemChanged += OnItemChanged;

		AddItemCategoryButtons();
		AddItems();
	}

	void AddItemCategoryButtons()
	{
		var enumValues = System.Enum.GetValues(typeof(CustomizeItemCategory));
		foreach (CustomizeItemCategory type in enumValues)
		{
			ItemCategoryButtonUI itemCategoryButtonUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/ItemCategoryButtonUI", categorySelectContainer.transform).
				GetComponent<ItemCategoryButtonUI>();
			itemCategoryButtonUI.Init(type, (x) =>
			{
				SwitchCategory(x);
			});
		}
	}

	void SwitchCategory(CustomizeItemCategory newCategory)
	{
		RemoveItems();

		itemsType = newCategory;
		Debug.Log("cateory " + itemsType.ToString());

		AddItems();
	}

	void AddItems()
	{
		// A locked character gets an empty item list, since RemoveItems has already cleared the
		// previous one.
		if (!MetaGame.Instance.IsCharacterUnlocked(MetaGame.Instance.character))
		{
			return;
		}

		customizeSelectUI.AddItems(itemsType, MetaGame.Instance.character);
	}

	void RemoveItems()
	{
		customizeSelectUI.RemoveItems();
	}

	void HomeButtonClicked()
	{
		InputManager.Instance.RemoveCancelAction(HomeButtonClicked);

		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () =>
		{
			// Swaps screens inside the fade callback, while the screen is covered.
			Destroy(gameObject);
			MainMenuUI.InstantiateScreen();
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
		});
	}


	void OnCharacterChanged(string characterName)
	{
		MetaGame.Instance.character = characterName;
		RemoveItems();
		AddItems();
	}

	void OnItemChanged(string itemName)
	{
		if (!MetaGame.Instance.IsItemUnlocked(itemName))
		{
			return;
		}

		// Locked items can still be highlighted and selected in the carousel, but are never
		// equipped.
		MetaGame.Instance.SetCharacterItem(MetaGame.Instance.character, itemName);

		if (itemsType == CustomizeItemCategory.sword)
		{
			characterSelectUI.ChangeCurrentCharacterSwordsGraphic();
		}
	}
}
