/*
 * Converts an item's market price to whole cents; for example, 0.99 becomes 99.
 */
using UnityEngine;
using Soomla.Store;

public static class SoomlaExtensions
{
    public static int GetDefaultCentsPrice(this PurchasableVirtualItem item)
    {
        PurchaseWithMarket purchaseType = (PurchaseWithMarket)item.PurchaseType;
        MarketItem marketItem = purchaseType.MarketItem;
        return Mathf.RoundToInt((float)(marketItem.Price*100));
    }
}
