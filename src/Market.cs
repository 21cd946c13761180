/*
 * Registers three store goods with the Soomla store as its IStoreAssets source and turns completed
 * purchases into game rewards. Awake builds the goods array and subscribes to market refreshes,
 * which attach the store's MarketItem details to each good's PurchaseWithMarket. Start initialises
 * the store if it is not yet initialised and the platform does IAP. Token-pack rewards are
 * computed anew on every call, so the purchasability check and the award each run
 * ComputePackRewards; a pack can be bought only when that returns a list.
 */
using System.Collections.Generic;
using Soomla.Store;
using System;
using UnityEngine;

public class Market : SingletonBehaviour<Market>, IStoreAssets {
	public const string ADS_FREE_CONTINUES_ID = "ads_free_continues";
	public const string BIG_TOKEN_PACK_ID = "new_big_token_pack";
	public const string SMALL_TOKEN_PACK_ID = "new_small_token_pack";

	public static Action<string> OnTokensPackPurchasedStart;
	public static Action<PackReward> OnTokensPackCharacterReward;
	public static Action<PackReward> OnTokensPackItemReward;

	/// <summary>
	/// Each good's item ID is also its market product ID, which RefreshItem matches on.
	/// </summary>
	public static VirtualGood ADS_FREE_CONTINUES = new LifetimeVG("Ads free continues", "desc", ADS_FREE_CONTINUES_ID, new PurchaseWithMarket(ADS_FREE_CONTINUES_ID, 4.99));
	public static VirtualGood BIG_TOKEN_PACK = new SingleUseVG(BIG_TOKEN_PACK_ID, "Pack of " + ComputePackRewards.BIG_PACK_TOKENS + " tokens", BIG_TOKEN_PACK_ID, new PurchaseWithMarket(BIG_TOKEN_PACK_ID, 9.99));
	public static VirtualGood SMALL_TOKEN_PACK = new SingleUseVG(SMALL_TOKEN_PACK_ID, "Pack of " + ComputePackRewards.SMALL_PACK_TOKENS + " tokens", SMALL_TOKEN_PACK_ID, new PurchaseWithMarket(SMALL_TOKEN_PACK_ID, 4.99));

	public VirtualGood[] allVirtualGoods;

	#region IStoreAssets interface implementation
	public int GetVersion() { return 4; }
	public VirtualGood[] GetGoods() { return allVirtualGoods; }
	public VirtualCategory[] GetCategories() { return new VirtualCategory[]{}; }
	public VirtualCurrency[] GetCurrencies() { return new VirtualCurrency[]{}; }
	public VirtualCurrencyPack[] GetCurrencyPacks() { return new VirtualCurrencyPack[]{}; }
	#endregion

	protected override void Awake() {
		base.Awake();
		List<VirtualGood> _allVirtualGoods = new List<VirtualGood>();
		_allVirtualGoods.Add(ADS_FREE_CONTINUES);
		_allVirtualGoods.Add(BIG_TOKEN_PACK);
		_allVirtualGoods.Add(SMALL_TOKEN_PACK);
		// Built in Awake so that GetGoods already has the goods when Start initialises the store.
		allVirtualGoods = _allVirtualGoods.ToArray();
		StoreEvents.OnMarketItemsRefreshFinished += OnMarketRefresh;
	}

	public bool IsBestValue(VirtualGood good) {
		return good.ID == BIG_TOKEN_PACK_ID;
	}

	public bool CanPurchaseThisItem(VirtualGood good) {
		switch(good.ID) {
			case ADS_FREE_CONTINUES_ID:
				// The lifetime good can't be bought again once owned.
				return !MetaGame.Instance.GetAdsFreeContinues();
			case BIG_TOKEN_PACK_ID:
				return GetBigTokenPackRewards() != null;
			case SMALL_TOKEN_PACK_ID:
				return GetSmallTokenPackRewards() != null;
		}
		// Unknown IDs are never purchasable.
		return false;
	}

	public string[] GetItemsExtraDetails(string itemID) {
		switch(itemID) {
			case BIG_TOKEN_PACK_ID:
				return new string[]{ComputePackRewards.BIG_PACK_TOKENS.ToString()};
			case SMALL_TOKEN_PACK_ID:
				return new string[]{ComputePackRewards.SMALL_PACK_TOKENS.ToString()};
		}
		// Non-pack goods get an empty array.
		return new string[]{};
	}

	public void AwardPurchase(string itemID) {
		switch(itemID) {
			case ADS_FREE_CONTINUES_ID:
				MetaGame.Instance.SetAdsFreeContinues();
				break;
			case BIG_TOKEN_PACK_ID:
				List<PackReward> bigRewards = GetBigTokenPackRewards();
				// If no rewards were computed, nothing is granted and no screen opens.
				if(bigRewards != null) {
					GivePackRewards(BIG_TOKEN_PACK_ID, bigRewards);
					PackRewardsUI.InstantiateScreen(bigRewards);
				}
				break;
			case SMALL_TOKEN_PACK_ID:
				List<PackReward> smallRewards = GetSmallTokenPackRewards();
				if(smallRewards != null) {
					GivePackRewards(SMALL_TOKEN_PACK_ID, smallRewards);
					PackRewardsUI.InstantiateScreen(smallRewards);
				}
				break;
			default:
				Debug.LogError("AwardPurchase: unknown id " + itemID);
				break;
		}
	}

	public GameResourceName GetItemIcon(string itemID) {
		switch(itemID) {
			case ADS_FREE_CONTINUES_ID:
				return GameResourceName.storeIconContinues;
			case BIG_TOKEN_PACK_ID:
				return GameResourceName.storeIconTokenPackBig;
			case SMALL_TOKEN_PACK_ID:
				return GameResourceName.storeIconTokenPackSmall;
		}
		// Unknown IDs fall back to the continues icon.
		return GameResourceName.storeIconContinues;
	}

	private List<PackReward> GetBigTokenPackRewards() {
		return new ComputePackRewards().ComputeBigTokenPackRewards();
	}

	private List<PackReward> GetSmallTokenPackRewards() {
		return new ComputePackRewards().ComputeSmallTokenPackRewards();
	}

	private void GivePackRewards(string packType, List<PackReward> rewards) {
		if(OnTokensPackPurchasedStart != null) {
			OnTokensPackPurchasedStart(packType);
		}
		foreach(PackReward reward in rewards) {
			// Each reward grants either character tokens or item tokens, with character tokens
			// checked first.
			if(reward.characterToken != null) {
				MetaGame.Instance.AddManyCharacterTokens(reward.characterToken, reward.characterTokenNum);
				if(OnTokensPackCharacterReward != null) {
					OnTokensPackCharacterReward(reward);
				}
			} else if(reward.itemToken != null) {
				// Item tokens are added by reading the current count and writing back the sum.
				MetaGame.Instance.SetItemTokens(reward.itemToken, MetaGame.Instance.GetItemTokens(reward.itemToken) + reward.itemTokenNum);
				if(OnTokensPackItemReward != null) {
					OnTokensPackItemReward(reward);
				}
			} else {
				Debug.LogError("Tried to give empty reward");
			}
		}
	}

	void Start() {
		//doing this in start ensures it's called only once, inside OnEnable it is called multiple times
		//not initialized, initialize it ourselves
		if(!SoomlaStore.Initialized && PlatformSpecifics.DoesIAP()) {
			// Passes this component as the asset source, so the store reads the goods array built
			// in Awake.
			SoomlaStore.Initialize(this);
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		// Undoes the subscription made in Awake.
		StoreEvents.OnMarketItemsRefreshFinished -= OnMarketRefresh;
	}

	void OnMarketRefresh(List<MarketItem> refreshedMarket) {
		Debug.Log("OnMarketRefresh");
		RefreshItem(refreshedMarket, ADS_FREE_CONTINUES);
		RefreshItem(refreshedMarket, BIG_TOKEN_PACK);
		RefreshItem(refreshedMarket, SMALL_TOKEN_PACK);
	}

	void RefreshItem(List<MarketItem> refreshedMarket, VirtualGood good) {
		// A good missing from the refreshed list keeps the MarketItem it already had.
		MarketItem refreshedGood = refreshedMarket.Find(item => item.ProductId == good.ID);
		if(refreshedGood != null) {
			((PurchaseWithMarket)good.PurchaseType).MarketItem = refreshedGood;
		}
	}
}
