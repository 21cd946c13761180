// Stands in for the Soomla store's catalogue types (Soomla, Soomla.Store): plain holders of what the game registers.
using System.Collections.Generic;

namespace Soomla {
	public abstract class SoomlaEntity<T> {
		public string ID;
	}
}

namespace Soomla.Store {
	/// <summary>The store reads only the goods.</summary>
	public interface IStoreAssets {
		VirtualGood[] GetGoods();
	}

	public abstract class VirtualItem : Soomla.SoomlaEntity<VirtualItem> {
		public string ItemId { get => ID; set => ID = value; }
	}

	public abstract class PurchasableVirtualItem : VirtualItem {
		public PurchaseType PurchaseType;
	}

	public abstract class VirtualGood : PurchasableVirtualItem {
		/// <summary>
		/// The name and description are dropped here, while Soomla's items keep them.
		/// </summary>
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) {
			ID = itemId;
			PurchaseType = purchaseType;
		}
	}

	public class LifetimeVG : VirtualGood {
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) {}
	}

	public class SingleUseVG : VirtualGood {
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) {}
	}

	public class VirtualCurrency : VirtualItem {}
	public class VirtualCurrencyPack : PurchasableVirtualItem {}
	public class VirtualCategory {}

	public abstract class PurchaseType {}

	public class PurchaseWithMarket : PurchaseType {
		public MarketItem MarketItem;
		public PurchaseWithMarket(string productId, double price) { MarketItem = new MarketItem { ProductId = productId, Price = price }; }
	}

	public class MarketItem {
		public string ProductId;
		public double Price;
		public long MarketPriceMicros;
	}
}
