using UnityEngine;
using Xunit;

public class GameEndTests : EngineTest
{
    [Fact]
    public void AWonBattleTurnsTheTeamsCountersIntoExpAndMarksTheLevelDone()
    {
        Battle.Start(GameController.BattleMode.Champion, p => { p.exp = 100; p.level_Selected = 3; p.levels[3] = (byte)BaseData.LEVEL.NEW; });
        TeamA._instance.expAdd = 249.6f;
        TeamA._instance.unitsKilled = 5;
        TeamA._instance.unitsLost = 2;
        GameEndUI end = Battle.SceneObject<GameEndUI>("SuccessPanel", e => Battle.EndPanelParts(e.gameObject));

        end.Init(true);

        Assert.Equal(250, end._expAdd);
        Assert.Equal(350, Player._instance.exp);
        Assert.Equal(5, Player._instance.killed);
        Assert.Equal((byte)BaseData.LEVEL.DONE_0_0_0, Player._instance.levels[3]);
        Assert.Contains("Lv1 (350/", end.transform.Find("Cammander/Exp").GetComponent<SpriteText>().Text);
    }
}
