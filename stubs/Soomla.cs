// Stand-in for the Soomla store (namespace Soomla.Store), which no registry serves; the store and its
// billing are not rebuilt. It reads the store's assets into StoreInfo and keeps currency balances in
// memory for as long as the program runs. Nothing buys: no purchase path is written.
using System.Collections.Generic;
using System.Linq;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public abstract class VirtualItem
	{
		public readonly string name, description, itemId;

		protected VirtualItem(string name, string description, string itemId)
		{
			this.name = name;
			this.description = description;
			this.itemId = itemId;
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }

		public int GetBalance() { return StoreInventory.balances.GetValueOrDefault(itemId); }
	}

	public abstract class VirtualGood : VirtualItem
	{
		protected VirtualGood(string name, string description, string itemId) : base(name, description, itemId) { }
	}

	public abstract class PurchaseType { }

	public class PurchaseWithMarket : PurchaseType
	{
		public readonly string productId;
		public readonly double price;

		public PurchaseWithMarket(string productId, double price)
		{
			this.productId = productId;
			this.price = price;
		}
	}

	public class VirtualCurrencyPack : VirtualItem
	{
		public readonly int amount;
		public readonly string currencyItemId;
		public readonly PurchaseType purchaseType;

		public VirtualCurrencyPack(string name, string description, string itemId, int amount, string currencyItemId, PurchaseType purchaseType) : base(name, description, itemId)
		{
			this.amount = amount;
			this.currencyItemId = currencyItemId;
			this.purchaseType = purchaseType;
		}
	}

	public class VirtualCategory
	{
		public readonly string name;
		public readonly List<string> itemIds;

		public VirtualCategory(string name, List<string> itemIds)
		{
			this.name = name;
			this.itemIds = itemIds;
		}
	}

	public static class SoomlaStore
	{
		public static void Initialize(IStoreAssets assets) { StoreInfo.Read(assets); }
	}

	public static class StoreInfo
	{
		static Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem>();

		internal static void Read(IStoreAssets assets)
		{
			// Only currencies, goods and currency packs are indexed; categories and the version
			// are not read, though the Soomla store keeps categories too, and two items sharing an
			// itemId make ToDictionary throw.
			items = assets.GetCurrencies().Concat<VirtualItem>(assets.GetGoods()).Concat(assets.GetCurrencyPacks()).ToDictionary(i => i.itemId);
		}

		public static VirtualItem GetItemByItemId(string itemId) { return items[itemId]; }
	}

	public static class StoreInventory
	{
		internal static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

		public static void GiveItem(string itemId, int amount)
		{
			balances[itemId] = balances.GetValueOrDefault(itemId) + amount;
		}
	}
}
