/*
 * Builds a gold store panel with the labels its code looks up for five packs, then sends it buy
 * messages. It checks the plugin call log and the player's gold. An unpaid purchase is refused
 * each time, and the next buy goes to the billing plugin again. A paid purchase blocks repeat buys
 * while its receipt is checked, credits nothing when the check fails, and then lets the store buy
 * again.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PurchaseTests : EngineTest
{
    static IAPUI OpenGoldStore()
    {
        Startup.CreateGameController();
        GameController._instance.languageMgr.ReadJsonFileWithStrings("menuText", LanguageType.en);
        IAPUI store = Battle.SceneObject<IAPUI>("IAPPanel", ui =>
        {
            ui.shop_main_bg_mat = new Material(Shader.Find("Sprite/Vertex Colored"));
            Battle.Child(ui.gameObject, "Label_Name", typeof(SpriteText));
            Battle.Child(ui.gameObject, "Label_Gold", typeof(SpriteText));
            Battle.Child(ui.gameObject, "BG", typeof(SimpleSprite));
            for (int i = 1; i <= 5; i++)
            {
                GameObject pack = Battle.Child(ui.gameObject, "IAP" + i);
                foreach (string label in new[] { "Label_Cost", "Label_Gold", "Label_Gold_Text", "Label_Money_Unit" })
                    Battle.Child(pack, label, typeof(SpriteText));
            }
        });
        Engine.Step();
        return store;
    }

    /// <summary>
    /// Matches calls by prefix, so any argument text after the given start is ignored.
    /// </summary>
    static int Count(string call) { return PluginLog.Calls.Count(c => c.StartsWith(call)); }

    [Fact]
    public void AnUnpaidPurchaseCreditsNothingAndLetsTheNextTapBuyAgain()
    {
        IAPUI store = OpenGoldStore();

        store.SendMessage("BuyIAP2");
        store.SendMessage("BuyIAP2");

        // Each buy reached the billing plugin and got its own error alert, so a refused purchase
        // does not block the next one.
        Assert.Equal(2, Count("BillingAndroid.purchaseProduct(1040653)"));
        Assert.Equal(2, Count("EtceteraAndroid.showAlert(ERROR"));
        Assert.Equal(0, Player._instance.gold);
    }

    [Fact]
    public void APaidPurchaseWhoseReceiptCheckFailsCreditsNothing()
    {
        IAPUI store = OpenGoldStore();
        BillingAndroid.paidReceipt = "paid-receipt";
        store.SendMessage("BuyIAP1");
        store.SendMessage("BuyIAP1");
        // The second buy is refused while the first paid purchase waits for its check.
        Assert.Equal(1, Count("BillingAndroid.purchaseProduct"));

        // The validator's address never answers here.
        for (int i = 0; i < 1000 && Count("EtceteraAndroid.showAlert(ERROR") == 0; i++)
        {
            Engine.Step();
            System.Threading.Thread.Sleep(10);
        }

        Assert.Equal(1, Count("EtceteraAndroid.showAlert(ERROR"));
        Assert.Equal(0, Player._instance.gold);
        store.SendMessage("BuyIAP1");
        Assert.Equal(2, Count("BillingAndroid.purchaseProduct"));
    }
}
