// The shop's jobs: the store's start, the prices, buying and the status popup.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : AppTest
{
    /// <summary>
    /// The billing client the tests drive: owned items, product details, paid purchases and the
    /// recorded calls.
    /// </summary>
    static AndroidInAppPurchaseManager.BillingClient Store => AndroidInAppPurchaseManager.Client;
    static string Price(string name) => Obj(name).GetComponent<Text>().text;

    void OpenShop() => Run("wait 3", "click SplashPage.LoadNext", "wait 2", "click PhotoSelector.OpenShop");

    [Fact]
    public void StoreStartConsumesOwnedAndAgainAfterwards()
    {
        // An item owned before the store starts gets consumed on its first connection.
        Store.Own(GooglePaymentManager.LOLS_120);
        Run("wait 0.5", "scene Splash", "wait 0.1");
        // Reloading Splash leaves just one payment manager.
        Assert.Single(Engine.Objects(), g => g.GetComponent<GooglePaymentManager>() != null);
        // Five products are registered in this order.
        Assert.Equal(new[] { "lolpack4vipsave", "lolpack1", "lolpack2", "lolpack3", "delads" }, Store.Added);
        Assert.Equal(1, Store.Connects);
        Assert.Equal(new[] { "lolpack2" }, Store.Consumed);

        Store.Own(GooglePaymentManager.LOLS_500);
        // About 1.5 seconds later the store connects again and consumes the newly owned pack.
        Run("wait 1.5");
        Assert.Equal(2, Store.Connects);
        Assert.Equal(new[] { "lolpack2", "lolpack3" }, Store.Consumed);
    }

    [Fact]
    public void TheHostGivesNoCoinsNorAdRemoval()
    {
        Run("wait 3", "click SplashPage.LoadNext", "wait 2");
        // The host rejects any line that would set coins or ad removal, throwing
        // ArgumentException.
        foreach (var line in new[] { "set ShopManager.lols 5000", "click ShopManager.ModLols 5000", "set ShowAdmob.hide True" })
            Assert.Throws<System.ArgumentException>(() => Host.Execute(line));
        Run("wait 0.1");
        // The balance stays at 50 and ads stay on.
        Assert.Equal((50, true), (ShopManager.Instance.lols, ShowAdmob.showad));
    }

    [Fact]
    public void OpenShopShowsStorePricesElseDefaults()
    {
        Store.SetProductDetails(GooglePaymentManager.LOLS_50, "0.99 EUR");
        Store.SetProductDetails(GooglePaymentManager.LOLS_120, "1.99 USD");
        Store.SetProductDetails(GooglePaymentManager.DEL_ADS, "2.49 GBP");
        OpenShop();
        // Products with store details show that price with its currency symbol (EUR as €, USD as
        // $, GBP as £), and the rest keep their default prices.
        Assert.Equal(new[] { "$4.99", "€0.99", "$1.99", "$2.99", "£2.49" },
            new[] { "Text_vip_lols", "Text_50_lols", "Text_120_lols", "Text_500_lols", "Text_del_lols" }.Select(Price));
    }

    [Fact]
    public void BuyAsksTheStoreAndOnlyAPaidPurchaseGives()
    {
        OpenShop();
        for (int i = 0; i < 5; i++) Run("click PopupShop.BuyItem " + i, "wait 0.2");
        // Unpaid buys only log their product id, the third word of a line ending in "(unpaid)".
        // Items 0 to 4 map to these ids in order.
        Assert.Equal(new[] { "lolpack4vipsave", "lolpack2", "lolpack1", "delads", "lolpack3" },
            Debug.lines.Where(l => l.EndsWith("(unpaid)")).Select(l => l.Split(' ')[2]));
        Run("wait 1");
        Assert.Equal(50, Find<ShopManager>().lols);
        // No unpaid buy gives lols or consumes anything.
        Assert.Empty(Store.Consumed);

        // Paying for items 2, 3 and 0 buys ad removal, the largest pack and the VIP pack.
        foreach (var item in new[] { 2, 3, 0 })
        {
            Store.PayNextPurchase();
            Run("click PopupShop.BuyItem " + item, "wait 0.2");
        }
        Run("wait 1");
        // The two lol packs together raise the balance from 50 to 5100.
        Assert.Equal(5100, Find<ShopManager>().lols);
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("delads"), PlayerPrefs.GetInt("lolpack4vipsave")));
        // Ad removal hides the banner and disables its button, and the VIP button is disabled once
        // VIP is bought.
        Assert.False(GoogleMobileAd.lastBanner.IsVisible);
        Assert.False(Obj("DeleteAllAds_Btn").GetComponent<Button>().interactable);
        Assert.False(Find<PopupShop>().vipButton.interactable);
    }

    [Fact]
    public void StatusPopupShowsTextAndCloses()
    {
        OpenShop();
        var shop = Find<PopupShop>();
        shop.ShowStatusPopup("Thanks", false);
        // Passing false hides the popup's button, and passing true shows it.
        Assert.Equal((true, false, "Thanks"), (shop.statusPopup.activeSelf, shop.statusPopupBtn.activeSelf, shop.statusPopupLbl.text));
        shop.ShowStatusPopup("Wait", true);
        Assert.True(shop.statusPopupBtn.activeSelf);
        Run("click PopupShop.CloseStatusPopup");
        Assert.False(shop.statusPopup.activeSelf);
    }
}
