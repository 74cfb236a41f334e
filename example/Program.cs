//Unity の代わりをするだけの例: シーンの MainManager を起こしてフレームを回す
//引数の SKU ごとにプレイヤーが購入ボタンを押す
using System;
using UnityEngine;

MainManager main = new MainManager();
main.shopCover = new GameObject();
main.Awake();
main.Start();
// The store stub queues its answers until RunFrame, so init's results arrive only in these frames,
// before isInited is printed.
RunFrames();
Console.WriteLine("isInited: " + GameBillingManager.isInited);

foreach (string SKU in args) {
    GameBillingManager.purchase(SKU);
    // Read before any frame runs, so it shows the cover while the store's answer is still queued.
    Console.WriteLine("cover: " + main.shopCover.activeSelf);
    RunFrames();
    Console.WriteLine("cover: " + main.shopCover.activeSelf + ", zeni: " + main.zeni + ", story: " + main.allStory);
}

//ストアの答えが届くまでのフレーム
void RunFrames()
{
    for (int i = 0; i < 3; i++) {
        SA_Singleton<AndroidInAppPurchaseManager>.instance.RunFrame();
    }
}
