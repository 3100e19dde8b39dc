/*
 * Tests the battle message line: the color tag and fading of each shown line, dropping the oldest
 * line when all slots are full, the timed battle greetings, and the drop shadow copy. MessageLine
 * sets up the controller, the game strings and the battle mode, then creates the MessageManager
 * scene object. Shown reads the text it displays.
 */
using UnityEngine;
using Xunit;

public class MessageTests : EngineTest
{
    static MessageManager MessageLine(GameController.BattleMode mode, bool dropShadow = false)
    {
        Startup.CreateGameController();
        GameController._instance.languageMgr.ReadJsonFileWithStrings("gameText", LanguageType.en);
        GameController._instance.battleMode = mode;
        return Battle.SceneObject<MessageManager>("Message", m => m.dropShadow = dropShadow, typeof(SpriteText));
    }

    static string Shown() { return MessageManager._instance.messageDisplay.Text; }

    [Fact]
    public void AMessageShowsAsTheNewestLineFadesAfterTheDelayAndGoes()
    {
        MessageManager line = MessageLine(GameController.BattleMode.None);

        line.Message("Tanks ready", Color.red);
        // The text holds one line for each message slot, with the newest last. Empty slots are
        // blank lines, and each shown line starts with its color.
        Assert.Equal("\n\n\n\nRGBA(1.000, 0.000, 0.000, 1.000)Tanks ready\n", Shown());
        Engine.RunFor(line.fadeDelay + line.fadeSpeed / 2);
        // Halfway through the fade the alpha is between 0.3 and 0.7. After the full fade the line
        // is gone and only blank lines remain.
        Assert.Matches(@"^\n\n\n\nRGBA\(1\.000, 0\.000, 0\.000, 0\.[3-6]\d\d\)Tanks ready\n$", Shown());
        Engine.RunFor(line.fadeSpeed);

        Assert.Equal("\n\n\n\n\n", Shown());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ALineDroppedForANewerOneDoesNotTakeTheNewerOneWithItWhenItExpires()
    {
        MessageManager line = MessageLine(GameController.BattleMode.None);
        // Filling every slot and then adding one more drops old 1. Later the old lines fade out,
        // while new stays white at full alpha.
        for (int i = 1; i <= line.totalMsgCnt; i++) line.Message("old " + i);
        Engine.RunFor(line.fadeDelay - 1);
        line.Message("new");
        Assert.DoesNotContain("old 1", Shown());

        Engine.RunFor(line.fadeSpeed + 1.5f);

        Assert.Equal("\n\n\n\nRGBA(1.000, 1.000, 1.000, 1.000)new\n", Shown());
    }

    [Fact]
    public void ABattleGreetsAfterFiveSecondsThenCallsForReinforcementsEveryFiveMinutes()
    {
        // In Champion mode the greeting shows after about five seconds, and 300 seconds later the
        // reinforcement call replaces it. Mode None shows nothing.
        MessageLine(GameController.BattleMode.Champion);
        Engine.RunFor(5.1f);
        Assert.Contains("The battle begins!", Shown());

        Engine.RunFor(300);
        Assert.Contains("Reinforcements are on the way!", Shown());
        Assert.DoesNotContain("The battle begins!", Shown());

        Engine.Reset();
        MessageLine(GameController.BattleMode.None);
        Engine.RunFor(5.1f);
        Assert.Equal("", Shown());
    }

    [Fact]
    public void TheDropShadowIsOneBlackCopyOfTheLinesThatFadesWithEachLine()
    {
        MessageManager line = MessageLine(GameController.BattleMode.None, true);
        Engine.Step();
        // The drop shadow adds a second SpriteText but no second MessageManager.
        SpriteText[] texts = (SpriteText[])Object.FindObjectsOfType(typeof(SpriteText));
        Assert.Equal(2, texts.Length);
        Assert.Single(Object.FindObjectsOfType(typeof(MessageManager)));
        Assert.Same(line, MessageManager._instance);

        line.Message("old");
        Engine.RunFor(2);
        line.Message("new");
        // At this point old is halfway faded and new is not. The shadow shows both lines in black
        // with the same alphas.
        Engine.RunFor(line.fadeDelay - 2 + line.fadeSpeed / 2);
        string shadow = texts[0] == line.messageDisplay ? texts[1].Text : texts[0].Text;
        Assert.Matches(@"^\n\n\nRGBA\(0\.000, 0\.000, 0\.000, 0\.[3-6]\d\d\)old\nRGBA\(0\.000, 0\.000, 0\.000, 1\.000\)new\n$", shadow);
        Assert.Empty(Engine.Errors);
    }
}
