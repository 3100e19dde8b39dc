using UnityEngine;
using Xunit;

/// <summary>The menu screens that have no job test of their own: the nation picker and the profile.</summary>
public class ScreenTests : EngineTest
{
    static void Menu()
    {
        Startup.CreateGameController();
        GameController._instance.languageMgr.ReadJsonFileWithStrings("menuText", LanguageType.en);
        Player._instance.playerName = "Ann";
    }

    static GameObject Button(GameObject parent, string name, string method, MonoBehaviour script)
    {
        GameObject btn = Battle.Button(parent, name);
        btn.GetComponent<UIButton>().methodToInvoke = method;
        btn.GetComponent<UIButton>().scriptWithMethodToInvoke = script;
        return btn;
    }

    [Fact]
    public void ANationOnlyViewedAndCancelledLeavesTheMarkerOnTheChosenOne()
    {
        Menu();
        Player._instance.countryId = 2;
        Battle.Prefab("Prefab/GUI/Mask", typeof(UIButton));
        Battle.Prefab("Prefab/GUI/Out/SelectSprite", typeof(PackedSprite));
        foreach (string unit in new[] { "T2", "T3", "F2" })
            Battle.Child(Battle.Prefab("Prefab/GUI/Out/ShopArmy/Army/" + unit, typeof(UIButton)), "cost", typeof(SpriteText));

        CountryUI country = Battle.SceneObject<CountryUI>("CountryPanel", ui =>
        {
            ui.countryUIMat = Startup.Mat("CountryUI");
            GameObject go = ui.gameObject;
            Battle.Child(go, "Selected", typeof(PackedSprite));
            Battle.Labels(go, "Label_Nations");
            Battle.Child(go, "BG", typeof(SimpleSprite));
            GameObject info = Battle.Child(go, "Info");
            Battle.Labels(info, "label_special", "label_buff", "label_lock");
            Button(info, "Btn_Select", "OnTapChoose", ui);
            Button(info, "Btn_Cancel", "OnTapCancel", ui);
            ui.btns_country = new GameObject[4];
            string[] taps = { "OnTapUSA", "OnTapRussia", "OnTapGermany", "OnTapAQAP" };
            for (int i = 0; i < 4; i++)
            {
                GameObject btn = ui.btns_country[i] = Button(go, "Btn_" + i, taps[i], ui);
                Battle.Labels(btn, "Name");
                Battle.Child(btn, "LockSprite", typeof(PackedSprite));
                Battle.Child(btn, "Reflect", typeof(PackedSprite));
            }
        });
        Engine.Step();
        Engine.RunFor(1.1f);

        country.transform.Find("Btn_0").GetComponent<UIButton>().Tap();
        Engine.RunFor(0.7f);
        country.transform.Find("Info/Btn_Cancel").GetComponent<UIButton>().Tap();
        Engine.RunFor(1f);

        Transform marker = country.transform.Find("Btn_1/Selected");
        Assert.NotNull(marker);
        Assert.False(marker.GetComponent<PackedSprite>().IsHidden());
        Assert.Empty(Engine.Errors);
    }
}
