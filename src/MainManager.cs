/*
 * Keeps the player's zeni, the full-story flag and the shop cover; Awake makes this object the
 * static Instance, and Start calls GameBillingManager.init.
 */
using UnityEngine;

public class MainManager : MonoBehaviour
{
    public static MainManager Instance;

    public GameObject shopCover;    //課金処理中にショップを覆う
    public int zeni = 0;            //所持ゼニー
    public bool allStory = false;   //ストーリー・宝物を全て開放していればtrue

    public void Awake()
    {
        // A later MainManager's Awake replaces this; the tests make several.
        Instance = this;
    }

    public void Start()
    {
        GameBillingManager.init();
    }

    public void ShopCover(bool active)
    {
        shopCover.SetActive(active);
    }

    //購入したゼニーを追加
    public void SetPurchaseZeni(int purchaseZeni)
    {
        zeni += purchaseZeni;
    }

    public void SetAllStory()
    {
        allStory = true;
    }
}
