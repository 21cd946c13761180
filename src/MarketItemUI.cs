/*
 * Shows one store row for a virtual good. Init fills in the translated name and description, the
 * icon, the price and the best-value badge, stores the good, then calls UpdatePurchased to choose
 * between the buy and purchased states. Clicking buy only forwards to the callback given to Init.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;
using System;

public class MarketItemUI : MonoBehaviour 
{
	public Text itemName;
	public Text itemDescription;
	public Button buyButton;
	public Text buyButtonText;
	public GameObject iconContainer;
	public GameObject buyObject;
	public GameObject purchasedObject;
	public Text purchasedText;
	public GameObject bestValueObject;
	public Text bestValueText;

	System.Action buyButtonCallback;
    
    public VirtualGood good { get; private set; }
	
	public void Init(VirtualGood good, System.Action callback)
	{
		itemName.text = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.MarketItemTitle, good.ID, Market.Instance.GetItemsExtraDetails(good.ID));
		itemDescription.text = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.MarketItemDescription, good.ID, Market.Instance.GetItemsExtraDetails(good.ID));
		bestValueText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MarketBestValue);
		bestValueObject.SetActive(Market.Instance.IsBestValue(good));

		var icon = GameResources.Instance.CreateInstance(Market.Instance.GetItemIcon(good.ID));
		icon.transform.SetParent(iconContainer.transform, false);

		// Cents are shown as dollars through float division. For example, 199 becomes "$1.99" and
		// 1000 becomes "$10".
		buyButtonText.text = "$" + good.GetDefaultCentsPrice() / 100.0f;
		buyButtonCallback = callback;
		buyButton.onClick.AddListener(BuyButtonClicked);

		purchasedText.text = Translator.Instance.Translate(Translator.TranslatorKeys.Purchased);

        // The good must be stored before UpdatePurchased, which reads it.
        this.good = good;
		
		UpdatePurchased();
	}
	
	public void UpdatePurchased()
	{
		bool canPurchase = Market.Instance.CanPurchaseThisItem(good);
		buyObject.SetActive(canPurchase);
		purchasedObject.SetActive(!canPurchase);

		// A single-use good that cannot be bought shows neither the buy control nor the purchased
		// marker, and loses its best-value badge.
		if (!canPurchase && good is SingleUseVG)
		{
			bestValueObject.SetActive(false);
			purchasedObject.SetActive(false);
		}
	}
	
	void BuyButtonClicked()
	{
		if (buyButtonCallback != null)
		{
			buyButtonCallback();
		}
	}
}
