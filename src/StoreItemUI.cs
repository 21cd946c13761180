/*
 * One flip-card in the upgrade store for a single skill item, whose front and back faces share
 * title, level and cost; the buy button raises the item's level by one. UpdateData re-reads cost,
 * level and affordability from the item before each display or purchase, and the button tracks
 * cash changes through OnCashUpdated. A purchase deducts cash, sets the skill level, fires
 * OnBearUpgrade and redraws the card.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class StoreItemUI : MonoBehaviour {

	public Text frontTitle;
	public Image frontImage;
	public Text frontLevelText;
	public Text frontLevel;
	public GameObject frontCost;
	public Text frontCostText;
	public GameObject frontMaxedOut;
	public Text frontMaxedOutText;
	public Button frontFlipButton;

	public Text backTitle;
	public Text backDescription;
	public Text backLevelText;
	public Text backLevel;
	public GameObject backCost;
	public Text backCostText;
	public GameObject backMaxedOut;
	public Text backMaxedOutText;
	public Button backFlipButton;

	public Button buyButton;
	public Text buyButtonText;

	public Animator animator;

	ItemData item;

	int cost;
	int level;

	bool canPurchase;

	public Transform artParent;

	/// <summary>
	/// Raised after each purchase with the character, item type, new level and cash spent.
	/// </summary>
	public static Action<string, string, int, int> OnBearUpgrade;

	public void Init (ItemData item, string artPrefabName) {
		this.item = item;

		buyButton.onClick.AddListener( BuyItem);

		// Adds a random tilt between -3 and 3 degrees on top of the existing rotation.
		transform.localRotation = transform.localRotation * Quaternion.Euler(0, 0, UnityEngine.Random.Range(-3f, 3f));

		frontFlipButton.onClick.AddListener( FrontFlipButtonClicked);
		backFlipButton.onClick.AddListener( BackFlipButtonClicked);

		UpdateItemInfo();

		// Keeps the buy button in step with cash; OnDestroy removes this subscription.
		MetaGame.Instance.OnCashUpdated += UpdateCanPurchase;

		string completeResourcePath = string.Format( "Prefabs/Cards/{0}", artPrefabName);
		GameObject artInstance = UIManager.Instance.InstantiateAsChildOf(completeResourcePath, artParent);
		// As the first sibling, the art draws beneath the card's other children.
		artInstance.transform.SetAsFirstSibling();
	}

	void OnDestroy () {
		if (GameManager.HasInstance) {
			MetaGame.Instance.OnCashUpdated -= UpdateCanPurchase;
		}
	}

	void UpdateData () {
        cost = item.costForNextLevel;
		level = item.currentLevel;
        canPurchase = item.CanBuyIt();
	}

	void UpdateItemInfo () {

		UpdateData();

		string currentCharacter = MetaGame.Instance.character;
		string title = SkillTypes.GetTitle( item.type, currentCharacter );
		backTitle.text = title;
		frontTitle.text = title;

		// Percent gain of the next level: with currentValue 2 and nextValue 2.5 the ratio is 1.25,
		// which gives an effect of 25.
		float effect = ( MetaGame.Instance.currentCharacterStore[item.type].nextValue / MetaGame.Instance.currentCharacterStore[item.type].currentValue );
		effect = Mathf.Round((effect-1)*100);
		backDescription.text = SkillTypes.GetDescription( item.type, currentCharacter, effect.ToString() );

		// Shows the level as current over maximum, for example 3/10.
		string levelText = string.Format("{0}/{1}", level.ToString("n0"), item.maxLevel.ToString("n0"));
		frontLevel.text = backLevel.text = levelText;
		// At or above the maximum level, the cost is hidden and both faces show the maxed-out
		// label and description instead.
		if (level >= item.maxLevel) {
			backDescription.text = Translator.Instance.Translate(Translator.TranslatorKeys.StoreItemMaxedOutLongDesc);
			frontCost.SetActive(false);
			backCost.SetActive(false);
			frontMaxedOut.SetActive(true);
			backMaxedOut.SetActive(true);
			frontMaxedOutText.text = backMaxedOutText.text = Translator.Instance.Translate(Translator.TranslatorKeys.StoreItemMaxedOut);
		} else {
			frontCostText.text = backCostText.text = cost.ToString("n0");
		}
 
		buyButtonText.text = Translator.Instance.Translate( Translator.TranslatorKeys.StoreItemUpgrade );

		frontLevelText.text = Translator.Instance.Translate( Translator.TranslatorKeys.StoreItemLevel);
		backLevelText.text = Translator.Instance.Translate( Translator.TranslatorKeys.StoreItemLevel);

		UpdateCanPurchase();
	}

	private void FrontFlipButtonClicked() {
		this.animator.SetTrigger("ShowBack");
		AudioManager.Instance.PlaySound( GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxDojoCardFlipOver) );

        UpdateCanPurchase();
	}

    private void BackFlipButtonClicked() {
		this.animator.SetTrigger("ShowFront");
		AudioManager.Instance.PlaySound( GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxDojoCardFlipBack) );
	}

	void UpdateCanPurchase () {
		UpdateData();
		this.buyButton.interactable = canPurchase;
	}

	private void BuyItem() {
		// Refreshes cost and level so the cash check and the new level use current data rather
		// than values from the last redraw.
		UpdateData();

		if (MetaGame.Instance.cash < cost) {
			return;
		}

		MetaGame.Instance.cash -= cost;

		MetaGame.Instance.SetCurrentCharacterSkill( item.type, level +1 );

        // Only the first purchase on this store screen counts toward the shrine-reminder visit
        // counter; after that the shared flag stays false.
        if (StoreUI.Instance.firstItemPurchased) {
            MetaGame.Instance.numDojoVisitsSinceLatestShrineUse++;
            StoreUI.Instance.firstItemPurchased = false;
        }

        if (OnBearUpgrade != null) {
			OnBearUpgrade(
				MetaGame.Instance.character,
                item.type,
                level +1,
                cost
			);
		}

		UpdateItemInfo();
		animator.SetTrigger("ItemPurchased");
		// Set after UpdateItemInfo, which re-enables the button from canPurchase, so the button
		// stays off until UpdateCanPurchase runs again.
		this.buyButton.interactable = false;
		AudioManager.Instance.PlaySound( GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxDojoUpgrade) );
	}

}
