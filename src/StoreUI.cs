/*
 * Upgrade store screen that lists a StoreItemUI card for each item of the current character, shows
 * cash, and lets a CharacterSelectUI switch characters, which rebuilds the cards. On opening, it
 * either runs the upgrades tutorial or, when the counters allow, asks whether to visit the shrine.
 * Leaving fades to the shrine screen if that question was accepted, and otherwise to the main
 * menu.
 */
using System;


using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StoreUI : SingletonBehaviour<StoreUI> {

	public GameObject itemsContainer;
	public Text cashAmount;
	public Button homeButton;


	public GameObject characterSelectContainer;
	CharacterSelectUI characterSelectUI;

	public GameObject StoreItemPrefab;

	bool goToShrine = false;

	static Action acm;

	/// <summary>
	/// Read and cleared by StoreItemUI on the first purchase made while this screen exists.
	/// </summary>
	public bool firstItemPurchased = true;

	public static void InstantiateScreen() {
		UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/StoreUI").GetComponent<StoreUI>();
	}

    #region api
	public void RefreshUI() {
		RemoveItems();
		AddItems();
	}
    #endregion

	#region unity methods

	protected override void Awake() {
        base.Awake();
        
		AddItems();

		UpdateCash();
		MetaGame.Instance.OnCashUpdated += UpdateCash;

		homeButton.onClick.AddListener( HomeButtonClicked);
		InputManager.Instance.PushCancelAction( HomeButtonClicked, this);

		this.characterSelectUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/CharacterSelectUI", characterSelectContainer.transform).GetComponent<CharacterSelectUI>();
		this.characterSelectUI.OnCharacterChanged += OnCharacterChanged;

        if (MetaGame.Instance.IsShowUpgradesTutorial) {
            
            Action onTutorialComplete = ()=> {
                UIManager.Instance.TutorialOffAndRemoveAll();
                MetaGame.Instance.IsShowUpgradesTutorial = false;
                MetaGame.Instance.IsUpgradesTutorialDone = true;
            };
            UIManager.Instance.InstantiateMultiStepMessage( 
                    Translator.TranslatorMultistepKeys.UpgradesTutorialScreen, 
                    null, onTutorialComplete, GameResourceName.popupMaster 
            );

        } else {

            // Counts visits past the point where reminders begin; a negative value means it is too
            // early.
            int dojosTotalSinceShrine = MetaGame.Instance.numDojoVisitsSinceLatestShrineUse - ConfigData.Instance.data.numDojoPurchasesBeforeStartDrawingAttentionToShine;
            // Example: with 7 counted visits, reminders starting after 3 and repeating every 2,
            // the value is 4, and 4 % 2 is 0, so the popup shows if cash covers the donation and
            // no reminder was shown at count 7.
            if ( 
                MetaGame.Instance.cash >= ConfigData.Instance.data.shrineDonationCost &&
                MetaGame.Instance.latestDojoShrineReminder != MetaGame.Instance.numDojoVisitsSinceLatestShrineUse &&
                dojosTotalSinceShrine >= 0 && 
                dojosTotalSinceShrine % ConfigData.Instance.data.numDojoPurchasesBetweenDrawingAttentionToShineAgain == 0
            ) {
                // Recording the count keeps the same reminder from appearing on every store visit
                // until another purchase visit is counted.
                MetaGame.Instance.latestDojoShrineReminder = MetaGame.Instance.numDojoVisitsSinceLatestShrineUse;
                UIManager.Instance.InstantiateQuestionPopup(Translator.TranslatorKeys.StoreVisitShrine, 
                    (result) => {
                        if (result == ConfirmationPopup.Choice.Yes) {
                            // Set before leaving so the fade callback opens the shrine instead of
                            // the main menu.
                            goToShrine = true;
                            HomeButtonClicked();
                        }
                    }, false, 
                    Translator.TranslatorKeys.StoreVisitShrineYes, 
                    Translator.TranslatorKeys.Maybe, 
                    Translator.TranslatorKeys.Maybe
                );
            }


        }
        
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if (MetaGame.HasInstance) {
			MetaGame.Instance.OnCashUpdated -= UpdateCash;
		}
	}
	#endregion

	private void AddItems() {


		// A locked character gets an empty store.
		if (!MetaGame.Instance.IsCharacterUnlocked( MetaGame.Instance.character )) {
			return;
		}

		bool isFiveItems = false;

		// Resets the parent's width offset to zero and its scale to one. With more than four
		// items, it then widens the parent by 160 and shrinks it to 90% across, and each card
		// loses 10 in preferred width.
		var rect = itemsContainer.transform.parent.GetComponent<RectTransform>();
		Vector2 size = rect.sizeDelta;
		size.Scale(new Vector3(0,1,1));
		rect.sizeDelta = size;
		rect.localScale = Vector3.one;

		if (MetaGame.Instance.currentCharacterStore.Count > 4) {
			isFiveItems = true;
			rect.sizeDelta += Vector2.right * 160;
			rect.localScale = new Vector3(0.9f, 1, 1);
		}

		foreach (KeyValuePair<string, ItemData> itemKv in MetaGame.Instance.currentCharacterStore) {
            
			var item = itemKv.Value;
            item.CheckIfDataIsOk();
			StoreItemUI itemUI = Instantiate(StoreItemPrefab).GetComponent<StoreItemUI>();

			// Passing false keeps the card's local layout values instead of preserving its world
			// position.
			itemUI.transform.SetParent(itemsContainer.transform, false);
			itemUI.Init(item, item.prefabName);

			if (isFiveItems) {
				itemUI.GetComponent<LayoutElement>().preferredWidth -=10;
			}
		}
	}

	private void RemoveItems() {
		foreach (Transform child in itemsContainer.transform) {
			Destroy(child.gameObject);
		}
	}

	private void UpdateCash() {
		this.cashAmount.text = MetaGame.Instance.cash.ToString("n0");
	}

	private void HomeButtonClicked() {

        InputManager.Instance.RemoveCancelAction(HomeButtonClicked);
        ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () => {
			Destroy(this.gameObject);
			if (goToShrine) {
				ShrineUI.InstantiateScreen(true);
			} else {
				MainMenuUI.InstantiateScreen();
			}
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade);
		}, seconds: 0.15f);
	}

	/// <summary>
	/// Stores the choice globally before rebuilding, so AddItems reads the new character's store.
	/// </summary>
	private void OnCharacterChanged( string characterName ) {
		MetaGame.Instance.character = characterName;

		RemoveItems();
		AddItems();
	}

}
