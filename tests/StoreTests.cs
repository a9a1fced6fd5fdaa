/*
 * Checks the store catalogue from FormulaAssets after SoomlaStore.Initialize: one credits currency
 * and four market packs in a single category, each with a product id equal to its item id.
 */
using Soomla.Store;
using Xunit;

public class StoreTests
{
	[Fact]
	public void Catalogue_holds_credits_and_four_packs_in_one_category()
	{
		SoomlaStore.Initialize(new FormulaAssets());
		Assert.Equal("Credits", StoreInfo.GetItemByItemId("credits").name);
		var category = Assert.Single(new FormulaAssets().GetCategories());
		Assert.Equal(4, category.itemIds.Count);
		foreach (int amount in new[] { 10, 50, 250, 1000 })
		{
			var pack = (VirtualCurrencyPack)StoreInfo.GetItemByItemId("credits_pack_" + amount);
			var market = (PurchaseWithMarket)pack.purchaseType;
			Assert.Equal(amount, pack.amount);
			Assert.Equal("credits", pack.currencyItemId);
			Assert.Equal(pack.itemId, market.productId);
			// The price is 12.5 per credit, so the 10 pack costs 125 and the 1000 pack costs
			// 12500.
			Assert.Equal(amount * 12.5, market.price);
			Assert.Contains(pack.itemId, category.itemIds);
		}
	}
}
