using Soomla.Store;
using System.Collections.Generic;

/// <summary>
/// Store definition with one currency, four credit packs and one category, all built from static
/// fields.
/// </summary>
public class FormulaAssets : IStoreAssets {

	/// <summary>
	/// Raise this when the listed assets change, so the store replaces the metadata it kept from
	/// before.
	/// </summary>
	public int GetVersion() {

		return 0;

	}



	public VirtualCurrency[] GetCurrencies() {

	
		return new VirtualCurrency[]{CREDITS};

	}

	

	public VirtualGood[] GetGoods() {

		// No virtual goods are sold; credits are only bought through the packs.
		return new VirtualGood[]{};

	}

	

	public VirtualCurrencyPack[] GetCurrencyPacks() {

		return new VirtualCurrencyPack[]{credits_pack_10, credits_pack_50, credits_pack_250, credits_pack_1000};

	}



	public VirtualCategory[] GetCategories() {
		// Only this category lists the packs, so a pack left out of its item list is not shown in
		// it.
		return new VirtualCategory[]{GENERAL_CATEGORY};
	
	}

	

	/** Static Final Members **/



	public const string CREDITS_ITEM_ID         = "credits";



	/// <summary>
	/// Each product ID must equal its pack's item id, and the category below lists those same
	/// strings.
	/// </summary>
	public const string credits_pack_10_PRODUCT_ID = "credits_pack_10";

	public const string credits_pack_50_PRODUCT_ID = "credits_pack_50";

	public const string credits_pack_250_PRODUCT_ID = "credits_pack_250";

	public const string credits_pack_1000_PRODUCT_ID = "credits_pack_1000";

	

	

	

	/** Virtual Currencies **/

	public static VirtualCurrency CREDITS = new VirtualCurrency(

		"Credits",							// name

		"",									// description

		"credits"							// item id

		);

	

	/** Virtual Currency Packs **/

	public static VirtualCurrencyPack credits_pack_10 = new VirtualCurrencyPack(

		"10 Credits Pack", 					// name

		"10 Credits Pack for Pole Position Car Racing game. Find under Shop button.", // description

		"credits_pack_10",				// item id

		10,                              // number of currencies in the pack

		"credits",							// the currency associated with this pack

		new PurchaseWithMarket(credits_pack_10_PRODUCT_ID, 125));



	/// <summary>
	/// Every pack costs 12.5 per credit, so there is no bulk discount, e.g. 625 / 50 and 12500 /
	/// 1000.
	/// </summary>
	public static VirtualCurrencyPack credits_pack_50 = new VirtualCurrencyPack(

		"50 Credits Pack", 					// name

		"50 Credits Pack for Pole Position Car Racing game. Find under Shop button.", // description

		"credits_pack_50",				 	// item id

		50,                              	// number of currencies in the pack

		"credits",							// the currency associated with this pack

		new PurchaseWithMarket(credits_pack_50_PRODUCT_ID, 625));

	

	public static VirtualCurrencyPack credits_pack_250 = new VirtualCurrencyPack(

		"250 Credits Pack", 					// name

		"250 Credits Pack for Pole Position Car Racing game. Find under Shop button.", // description

		"credits_pack_250",				 		// item id

		250,                              		// number of currencies in the pack

		"credits",								// the currency associated with this pack

		new PurchaseWithMarket(credits_pack_250_PRODUCT_ID, 3125));

	

	public static VirtualCurrencyPack credits_pack_1000 = new VirtualCurrencyPack(

		"1000 Credits Pack", 						// name

		"1000 Credits Pack for Pole Position Car Racing game. Find under Shop button.", // description

		"credits_pack_1000",				 		// item id

		1000,                              			// number of currencies in the pack

		"credits",									// the currency associated with this pack

		new PurchaseWithMarket(credits_pack_1000_PRODUCT_ID, 12500));

	

	

	

	/** Virtual Categories **/

	// The store metadata are split between different categories, so that it's easy to display them in different

	// places in the UI

	public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory(

		"General", new List<string>(new string[] {

			"credits_pack_10", "credits_pack_50", "credits_pack_250", "credits_pack_1000" 

		}));



}
