/*
 * Checks GameBillingManager with xUnit against one shared store singleton whose answers arrive
 * only when RunFrames pumps it. StoreStart runs once for the class with GOODS_01 and BOOK already
 * held; each test then gets its own MainManager from Wake, which becomes MainManager.Instance.
 * Console goes to a per-test StringWriter that the asserts search.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

//ストアの起動: 未消費のゼニーと本を持ったまま、ゲームと同じく一度だけ起こす
public class StoreStart
{
    public MainManager main = GameBillingManagerTests.Wake(GameBillingManager.GOODS_01, GameBillingManager.BOOK);
}

public class GameBillingManagerTests : IClassFixture<StoreStart>
{
    /// <summary>
    /// Inventory and queued answers persist across tests, so a test must clear any SKU it needs
    /// unowned.
    /// </summary>
    private static AndroidInAppPurchaseManager store = SA_Singleton<AndroidInAppPurchaseManager>.instance;
    private StoreStart start;
    private MainManager main;
    private StringWriter log = new StringWriter();

    public GameBillingManagerTests(StoreStart start)
    {
        this.start = start;
        main = Wake();
        // Set after Wake, so start-up output stays out of this test's log.
        Console.SetOut(log);
    }

    public static MainManager Wake(params string[] held)
    {
        store.inventory.purchases.AddRange(held);
        MainManager main = new MainManager { shopCover = new GameObject() };
        main.Awake();
        main.Start();
        RunFrames();
        return main;
    }

    private static void RunFrames()
    {
        for (int i = 0; i < 3; i++) {
            store.RunFrame();
        }
    }

    private void BuyPaid(string SKU)
    {
        store.paid = true;
        GameBillingManager.purchase(SKU);
        // The store reads paid inside purchase, so only this call is paid.
        store.paid = false;
    }

    [Fact]
    public void StartConsumesHeldZeniAndOpensHeldBook()
    {
        Assert.True(GameBillingManager.isInited);
        // A fresh MainManager has 0, so all 1000000 comes from start-up handling of the held
        // GOODS_01.
        Assert.Equal(1000000, start.main.zeni);
        Assert.True(start.main.allStory);
    }

    [Fact]
    public void BuyingZeniPackAddsItsZeniAndReports()
    {
        BuyPaid(GameBillingManager.GOODS_02);
        Assert.True(main.shopCover.activeSelf);
        RunFrames();
        Assert.Equal(35000000, main.zeni);
        Assert.Contains("35000000ゼニが追加されました", log.ToString());
        Assert.False(main.shopCover.activeSelf);
        foreach (string a in new[] { "purchase\n", "purchase_success", "consume\n", "consume_success" }) {
            Assert.Contains("sku=goods_02?a=" + a, log.ToString());
        }
    }

    [Fact]
    public void BuyingBookOpensStoryThenAgainIsAlreadyOwned()
    {
        // StoreStart left BOOK owned, which would get code 7, 'Item already owned', instead of a
        // sale.
        store.inventory.purchases.Remove(GameBillingManager.BOOK);
        BuyPaid(GameBillingManager.BOOK);
        RunFrames();
        Assert.True(main.allStory);
        Assert.Contains("ストーリー・宝物を開放しました。", log.ToString());
        Assert.False(main.shopCover.activeSelf);

        // Unpaid, but BOOK is owned now, and the store checks ownership before paid.
        GameBillingManager.purchase(GameBillingManager.BOOK);
        RunFrames();
        Assert.Contains("このアイテムは購入済みです", log.ToString());
        Assert.False(main.shopCover.activeSelf);
    }

    [Fact]
    public void UnpaidPurchaseFailsAndUncovers()
    {
        GameBillingManager.purchase(GameBillingManager.GOODS_03);
        RunFrames();
        Assert.Contains("Product Purchase Failed", log.ToString());
        Assert.Equal(0, main.zeni);
        Assert.False(main.shopCover.activeSelf);
    }

    [Fact]
    public void SecondPurchaseWhileProcessingIsIgnored()
    {
        GameBillingManager.purchase(GameBillingManager.GOODS_01);
        // Sent before any frame answers GOODS_01, so the first purchase is still in progress.
        GameBillingManager.purchase(GameBillingManager.GOODS_02);
        RunFrames();
        Assert.DoesNotContain("goods_02", log.ToString());
        GameBillingManager.purchase(GameBillingManager.GOODS_02);
        RunFrames();
        Assert.Contains("goods_02", log.ToString());
    }

    [Fact]
    public void RefusedConsumeFailsAndUncovers()
    {
        main.ShopCover(true);
        // GOODS_03 is not owned, so the store answers code 8, 'Item not owned'.
        GameBillingManager.consume(GameBillingManager.GOODS_03);
        RunFrames();
        Assert.Contains("Product Cousume Failed", log.ToString());
        Assert.False(main.shopCover.activeSelf);
    }
}
