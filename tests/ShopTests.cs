/*
 * Tests for the coin, gem, life and starter pack shops. StoreConsole declines payments until
 * ApprovePayments is set, and the tests then check the price labels, the Coin, Gem and Heart
 * preferences, the purchase flags, and the messages written to the console log.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests : MapTest
{
    [Fact]
    public void CoinShopShowsTheCatalogInButtonOrderOnceTheStoreAnswers()
    {
        Open();
        Assert.All(IAPManager.instance.arrayCurrencyText, t => Assert.Equal("USD", t.text));
        // The Open wait of 0.1 seconds is enough for the store to answer, and the prices then
        // appear in button order.
        Assert.Equal(new[] { "0.99", "1.99", "3.99", "4.99", "9.99", "19.99" }, IAPManager.instance.arrayPriceText.Select(t => t.text));
    }

    [Fact]
    public void UnpaidPurchaseIsRefusedAndGrantsNothing()
    {
        Open();
        Click("CoinShop/500Coins");
        // Payments are declined by default, so the failure reason is logged and neither coins nor
        // buyAnyThing are saved.
        Assert.Contains("PurchaseFailureReason: PaymentDeclined", log.ToString());
        Assert.Equal(0, PlayerPrefs.GetInt("Coin"));
        Assert.False(PlayerPrefs.HasKey("buyAnyThing"));
    }

    [Theory]
    [InlineData("500Coins", 2500, 0)]
    [InlineData("masterpack", 100000, 1000)]
    [InlineData("btnBuyStarterPack", 4000, 25)]
    public void PaidCoinShopPurchaseGrants(string button, int coins, int gems)
    {
        Open();
        StoreConsole.ApprovePayments = true;
        Click("CoinShop/" + button);
        Assert.Equal(coins, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(gems, PlayerPrefs.GetInt("Gem"));
        Assert.Equal(1, PlayerPrefs.GetInt("buyAnyThing"));
        Assert.Equal(button == "btnBuyStarterPack", PlayerPrefs.HasKey("is_buy_starter_pack"));
    }

    [Fact]
    public void GemShopShowsItsPricesAndGrantsGems()
    {
        Open();
        Assert.Equal(new[] { "0.49", "2.49", "4.49", "4.99", "9.99", "19.99" }, IAPManagerGem.instance.arrayPriceText.Select(t => t.text));
        StoreConsole.ApprovePayments = true;
        Click("GemShop/30Gems");
        // 30Gems grants 45 gems; the gem shop's starter pack then adds 25 more, making 70, along
        // with 4000 coins.
        Assert.Equal(45, PlayerPrefs.GetInt("Gem"));
        Click("GemShop/btnBuyStarterPack");
        Assert.Equal(4000, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(70, PlayerPrefs.GetInt("Gem"));
        Assert.Equal(1, PlayerPrefs.GetInt("is_buy_starter_pack"));
    }

    [Fact]
    public void LifeShopOnlineGivesFiveHearts()
    {
        Open();
        Assert.Equal("1.49", Find("LifeShop/LifePrice").GetComponent<UnityEngine.UI.Text>().text);
        StoreConsole.ApprovePayments = true;
        Click("LifeShop/ButtonBuy");
        Assert.Equal(5, PlayerPrefs.GetInt("Heart"));
        Assert.Equal("5", IAPManagerBuyLife.instance.numberLife.text);
        Assert.False(IAPManagerBuyLife.instance.buttonBuy.activeSelf);
        // A life purchase hides the buy button, sets both flags and shows 5 on the shop and on the
        // top bar.
        Assert.True(PlayerPrefs.HasKey("is_buy_life") && PlayerPrefs.HasKey("BoostShopHeart"));
        Assert.Equal("5", TopBarMap.instance.txtHeart.text);
    }

    [Fact]
    public void LifeShopOfflinePutsUpNoInternetAndAsksTheStoreNothing()
    {
        Open();
        Application.internetReachability = NetworkReachability.NotReachable;
        StoreConsole.ApprovePayments = true;
        Click("LifeShop/ButtonBuy");
        Assert.NotNull(MapScene.Find("NoInternet(Clone)"));
        // With no internet, nothing about purchasing is logged even though payments are approved.
        Assert.DoesNotContain("Purchasing product id", log.ToString());
        Assert.Equal(0, PlayerPrefs.GetInt("Heart"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LifeShopStarterPackAfterALevelWinsOrGoesBackToTheMap(bool won)
    {
        Open();
        // A GameManage with Win and Lose objects is built, and the object that does not match the
        // outcome is turned off; a GameLost is added as well.
        GameManage game = new GameObject("GameManage").AddComponent<GameManage>();
        game._gameWin = new GameObject("Win");
        game._gameLose = new GameObject("Lose");
        (won ? game._gameLose : game._gameWin).SetActive(false);
        new GameObject("GameLost").AddComponent<GameLost>();
        StoreConsole.ApprovePayments = true;
        Click("LifeShop/btnBuyStarterPack");
        Assert.Equal(4000, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(25, PlayerPrefs.GetInt("Gem"));
        // A destroyed Unity object compares as false, so this checks that the life shop has gone.
        Assert.False(IAPManagerBuyLife.instance);
        if (won) Assert.NotNull(MapScene.Find("Canvas"));
        else AssertLoaded(2);
    }

    [Fact]
    public void StarterPackPopupShowsItsPriceAndIsGoneOnceBought()
    {
        // The starter pack label still reads USD 2.99 although the subscription price is set to
        // 0.49.
        StoreConsole.prices["subscription"] = 0.49m;
        Open();
        Assert.Equal("USD 2.99", IAPManagerStarterPack.instance.startPackPrice.text);
        StoreConsole.ApprovePayments = true;
        Click("StarterPack/btnBuyStarterPack");
        Assert.Equal(4000, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(25, PlayerPrefs.GetInt("Gem"));
        Assert.Equal(1, PlayerPrefs.GetInt("is_buy_starter_pack"));
        Assert.Null(Find("StarterPack"));
    }

    [Fact]
    public void BuyingAnIdTheShopLacksBuysNothing()
    {
        Open();
        StoreConsole.ApprovePayments = true;
        // An id missing from the coin shop's catalog logs FAIL and grants no gems.
        IAPManager.instance.BuyProductWithID("com.cook.cookinggamesmay.5gems");
        Engine.Run(0.1f);
        Assert.Contains("BuyProductID: FAIL", log.ToString());
        Assert.Equal(0, PlayerPrefs.GetInt("Gem"));
    }

    [Fact]
    public void RestoreWaitsForTheStoreAndRunsOnAppleOnly()
    {
        // Open(0) runs no time, so the first Restore finds the store not initialized; after 0.1
        // seconds the Linux platform is refused, and on iPhone the restore goes ahead.
        Open(0);
        Click("CoinShop/Restore", 0.1f);
        Assert.Contains("RestorePurchases FAIL. Not initialized.", log.ToString());
        Click("CoinShop/Restore");
        Assert.Contains("Not supported on this platform. Current = LinuxPlayer", log.ToString());
        Application.platform = RuntimePlatform.IPhonePlayer;
        Click("CoinShop/Restore");
        Assert.Contains("RestorePurchases continuing: False", log.ToString());
    }
}
