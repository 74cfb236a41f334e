/*
 * Wraps Android in-app billing for the game. init registers four product IDs and the event
 * handlers, then loads the store. Once setup succeeds, product details are fetched, any owned
 * currency packs are consumed, and the story unlock is reapplied. purchase sets the static
 * processing flag and the shop cover; the purchased event then either consumes a currency pack,
 * whose consumed event credits zeni, or unlocks the story for BOOK. Each billing step also sends a
 * status request through the shared www field.
 */
using UnityEngine;
using UnionAssets.FLE;

public class GameBillingManager : MonoBehaviour
{
    //Key
    public const string BASE_64_KEY = "YOUR_BASE64_PUBLIC_KEY";
    
    //Appのコンソールに登録した商品IDを定義
    public const string GOODS_01 = "goods_01";
    public const string GOODS_02 = "goods_02";
    public const string GOODS_03 = "goods_03";
    public const string BOOK = "book";

    //追加ゼニー
    private const int GOODS_01_ZENI = 1000000;
    private const int GOODS_02_ZENI = 35000000;
    private const int GOODS_03_ZENI = 100000000;

	/// <summary>
	/// Set only in OnRetrieveProductsFinished, after both billing setup and product retrieval
	/// succeed; it stays false if either step fails.
	/// </summary>
	private static bool _isInited = false;  //初期化されてればtrue
    /// <summary>
    /// Blocks a second purchase until a purchase or consume result arrives; it is cleared together
    /// with the shop cover.
    /// </summary>
    private static bool processing = false; //課金処理中
    /// <summary>
    /// Holds only the latest status request; each new request replaces the reference.
    /// </summary>
    private static WWW www;

	public static void init()
	{
		//each product we want to buy should be also added to store:
        if (ListenersAdded) {
            return;
        }
        SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(GOODS_01);
        SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(GOODS_02);
        SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(GOODS_03);
        SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(BOOK);

        SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_product_purchased", OnProductPurchased);
		
        //Product Consumed
        SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_product_consumed", OnProductConsumed);

		// OnBillingConnected removes this listener when it runs, so it handles a single setup
		// result.
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener ("on_billing_setup_finished",OnBillingConnected);
	
		SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore(BASE_64_KEY);
        ListenersAdded = true;
	}

    //商品購入
    public static void purchase(string SKU)
    {
        // While a purchase is in progress, further calls return silently with no message.
        if (processing)
        {
            return;
        }
        SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(SKU);
        // The flag and the shop cover stay on until a purchased or consumed handler clears them.
        processing = true;
        MainManager.Instance.ShopCover(true);
        string url = "http://shop.example/contents/game/game_shop.cgi?sku=" + SKU + "?a=purchase";
        www = new WWW(url);
    }

    //消費型商品が消費されるにはこのメソッドが必要
    public static void consume(string SKU)
    {
        // The result arrives through OnProductConsumed, which credits zeni. This runs both after a
        // new purchase and from UpdateStoreData for packs the inventory reports as owned.
        SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(SKU);
        string url = "http://shop.example/contents/game/game_shop.cgi?sku=" + SKU + "?a=consume";
        www = new WWW(url);
    }

	public static bool isInited
	{
		get { return _isInited; }
	}

    //---------------------------
    // private methods
    //---------------------------

    //消費型商品の処理
    private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
    {
        // Currency packs are consumed here and credited later, while BOOK is unlocked at once.
        // Only the BOOK case ends the processing state inside this method.
        switch(purchase.SKU) {
            case GOODS_01:
                consume(GOODS_01);
                break;
            case GOODS_02:
                consume(GOODS_02);
                break;
            case GOODS_03:
                consume(GOODS_03);
                break;
            case BOOK:
                MainManager.Instance.SetAllStory();
                AndroidMessage.Create ("購入が完了しました", "ストーリー・宝物を開放しました。");
                processing = false;
                MainManager.Instance.ShopCover(false);
                break;		
        }
	}

    //消費型商品が消費された後の処理
    private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase)
    {
        // For example, a successful consume of goods_02 adds 35000000 zeni and shows that amount.
        // processing and the cover are cleared after the switch, whatever the SKU.
        switch (purchase.SKU)
        {
            case GOODS_01:
                MainManager.Instance.SetPurchaseZeni(GOODS_01_ZENI);
                AndroidMessage.Create("購入が完了しました", GOODS_01_ZENI + "ゼニが追加されました");
                break;
            case GOODS_02:
                MainManager.Instance.SetPurchaseZeni(GOODS_02_ZENI);
                AndroidMessage.Create("購入が完了しました", GOODS_02_ZENI + "ゼニが追加されました");
                break;
            case GOODS_03:
                MainManager.Instance.SetPurchaseZeni(GOODS_03_ZENI);
                AndroidMessage.Create("購入が完了しました", GOODS_03_ZENI + "ゼニが追加されました");
                break;
        }
        processing = false;
        MainManager.Instance.ShopCover(false);
    }

    //---------------------------
    // Events
    //---------------------------
    private static void OnProductPurchased(CEvent e)
    {
		BillingResult result = e.data as BillingResult;
        
        // On success, the purchase is handed to OnProcessingPurchasedProduct. On failure, the
        // cover is removed here, because no consume will follow.
        if (result.isSuccess) {
            string url = "http://shop.example/contents/game/game_shop.cgi?sku=" + result.purchase.SKU + "?a=purchase_success";
            www = new WWW(url);
            OnProcessingPurchasedProduct (result.purchase);
		} else {
            string url = "http://shop.example/contents/game/game_shop.cgi?sku=" + result.purchase.SKU + "?a=purchase_failed";
            www = new WWW(url);
            // A BOOK failure with response 7 shows an already-purchased message instead of the raw
            // code. Other failures show the response and message, and both branches clear
            // processing.
            if(result.purchase.SKU == BOOK && result.response == 7) {
                AndroidMessage.Create("Product Purchase Failed", "このアイテムは購入済みです");
                processing = false;
                MainManager.Instance.ShopCover(false);
            } else {
			    AndroidMessage.Create ("Product Purchase Failed", result.response.ToString()  + " " + result.message);
                processing = false;
                MainManager.Instance.ShopCover(false);
            }
		}
	}

	private static bool ListenersAdded = false;

    //Consumeプロダクトのみ通る処理
	private static void OnProductConsumed(CEvent e) {
		BillingResult result = e.data as BillingResult;

		// Only consume results reach this method, so success leads to crediting zeni.
		if(result.isSuccess)  {	
            string url = "http://shop.example/contents/game/game_shop.cgi?sku=" + result.purchase.SKU + "?a=consume_success";
            www = new WWW(url);
            OnProcessingConsumeProduct(result.purchase);
		} else {
            string url = "http://shop.example/contents/game/game_shop.cgi?sku=" + result.purchase.SKU + "?a=consume_failed";
            www = new WWW(url);
			AndroidMessage.Create ("Product Cousume Failed", result.response.ToString() + " " + result.message);
            processing = false;
            MainManager.Instance.ShopCover(false);
		}
	}

    //InitialLize
    private static void OnBillingConnected(CEvent e)
    {
        BillingResult result = e.data as BillingResult;
		
        // The listener is removed before the result is checked. Product retrieval starts only on
        // success, so a failed setup leaves isInited false.
        SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener ("on_billing_setup_finished", OnBillingConnected);
        if (result.isSuccess) {
			SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_retrieve_produc_finished", OnRetrieveProductsFinished);
			SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails ();
		}
		
	}
	
    //InitialLTではここでInventoryにアクセスがあった時の処理
	private static void OnRetrieveProductsFinished(CEvent e)
    {
        BillingResult result = e.data as BillingResult;
		
        // The retrieval listener is likewise one-shot. UpdateStoreData runs before isInited
        // becomes true.
        SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener ("on_retrieve_produc_finished", OnRetrieveProductsFinished);
        if (result.isSuccess) {
			UpdateStoreData();
            _isInited = true;
		}
		
		
	}

	private static void UpdateStoreData() {

		foreach(GoogleProductTemplate tpl in SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.products) {
		}
        
        //消費型商品として処理
        if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(GOODS_01)) {
            consume(GOODS_01);
        }
        
        //消費型商品として処理
        if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(GOODS_02)) {
            consume(GOODS_02);
        }
        
        //消費型商品として処理
        if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(GOODS_03)) {
            consume(GOODS_03);
        }

        // BOOK is never consumed, so owning it reapplies the story unlock each time initialisation
        // succeeds.
        if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(BOOK)) {
            MainManager.Instance.SetAllStory();
        }
    }
}
