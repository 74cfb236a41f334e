//Android 課金プラグインと Google Play の代わり(stand-in)。GameBillingManager が呼ぶ分だけ
//ストアの答えは呼び出しの中では返さず、ホストが RunFrame() を呼んだ時に渡す
//支払いは無い: paid はテスト自身の呼び出しだけが立てる
using System;
using System.Collections.Generic;
using UnionAssets.FLE;

namespace UnionAssets.FLE
{
    public class CEvent
    {
        public object data;
    }

    public class EventDispatcher
    {
        private Dictionary<string, List<Action<CEvent>>> listeners = new Dictionary<string, List<Action<CEvent>>>();

        public void addEventListener(string name, Action<CEvent> handler)
        {
            if (!listeners.ContainsKey(name)) {
                listeners[name] = new List<Action<CEvent>>();
            }
            listeners[name].Add(handler);
        }

        public void removeEventListener(string name, Action<CEvent> handler)
        {
            if (listeners.ContainsKey(name)) {
                listeners[name].Remove(handler);
            }
        }

        //渡している間に外されるリスナーがあるので写しに渡す
        protected void dispatch(string name, object data)
        {
            if (listeners.ContainsKey(name)) {
                foreach (Action<CEvent> handler in listeners[name].ToArray()) {
                    handler(new CEvent { data = data });
                }
            }
        }
    }
}

public class SA_Singleton<T> where T : new()
{
    public static readonly T instance = new T();
}

public class GooglePurchaseTemplate
{
    public string SKU;
}

public class GoogleProductTemplate
{
    public string SKU;
}

public class BillingResult
{
    public int response;
    public string message;
    public GooglePurchaseTemplate purchase;

    public bool isSuccess
    {
        get { return response == 0; }
    }
}

public class AndroidInventory
{
    public List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();
    public List<string> purchases = new List<string>();   //購入済みで未消費の SKU

    public bool IsProductPurchased(string SKU)
    {
        return purchases.Contains(SKU);
    }
}

public class AndroidInAppPurchaseManager : EventDispatcher
{
    public bool paid = false;
    public AndroidInventory inventory = new AndroidInventory();
    private List<string> SKUs = new List<string>();
    private List<KeyValuePair<string, BillingResult>> answers = new List<KeyValuePair<string, BillingResult>>();

    public void addProduct(string SKU)
    {
        SKUs.Add(SKU);
    }

    public void loadStore(string key)
    {
        // The key is unused and setup always succeeds here, unlike Google Play billing, where
        // setup can fail.
        answer("on_billing_setup_finished", 0, "Setup successful", null);
    }

    public void retrieveProducDetails()
    {
        // Products carry only their SKU and loading always succeeds, unlike Google Play, which
        // returns details such as price and can fail.
        inventory.products = SKUs.ConvertAll(SKU => new GoogleProductTemplate { SKU = SKU });
        answer("on_retrieve_produc_finished", 0, "Inventory refreshed", null);
    }

    public void purchase(string SKU)
    {
        if (inventory.IsProductPurchased(SKU)) {
            answer("on_product_purchased", 7, "Item already owned", SKU);
        } else if (paid) {
            inventory.purchases.Add(SKU);
            answer("on_product_purchased", 0, "Purchase successful", SKU);
        } else {
            answer("on_product_purchased", 6, "Unpaid", SKU);
        }
    }

    public void consume(string SKU)
    {
        if (inventory.purchases.Remove(SKU)) {
            answer("on_product_consumed", 0, "Consume successful", SKU);
        } else {
            answer("on_product_consumed", 8, "Item not owned", SKU);
        }
    }

    //1フレーム: それまでに溜まった答えを渡す
    public void RunFrame()
    {
        List<KeyValuePair<string, BillingResult>> now = answers;
        answers = new List<KeyValuePair<string, BillingResult>>();
        foreach (KeyValuePair<string, BillingResult> a in now) {
            dispatch(a.Key, a.Value);
        }
    }

    private void answer(string name, int response, string message, string SKU)
    {
        BillingResult result = new BillingResult { response = response, message = message, purchase = new GooglePurchaseTemplate { SKU = SKU } };
        answers.Add(new KeyValuePair<string, BillingResult>(name, result));
    }
}

//Android のダイアログの代わり: タイトルとメッセージをコンソールに書く
public class AndroidMessage
{
    public static void Create(string title, string message)
    {
        Console.WriteLine(title + ": " + message);
    }
}
