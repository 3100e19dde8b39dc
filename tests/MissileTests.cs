using UnityEngine;
using Xunit;

public class MissileTests : EngineTest
{
    static BaseBody Spawn(BaseTeam team, string code, Vector3 pos)
    {
        BaseBody body = team.AddMemberObj(code, null, 1).GetComponent<BaseBody>();
        body.transform.position = pos;
        return body;
    }

    [Fact]
    public void AMissileHitsTheEnemyWithinItsRangeWithTheOwnersAttackAndSparesTheOneOutside()
    {
        Battle.Start(GameController.BattleMode.Champion);
        Battle.Prefab("Prefab/Missle/E2/E2Missle", typeof(E2Missle));
        BaseBody owner = Spawn(TeamA._instance, "E2", new Vector3(-3000, 0, 0));
        BaseBody near = Spawn(TeamB._instance, "E1", new Vector3(2000, 0, 0));
        BaseBody far = Spawn(TeamB._instance, "E1", new Vector3(2000 + 3 * E2Missle.EXPLO_RANGE, 0, 0));
        Engine.RunFor(1.1f);
        float health = near.__health;

        GameObject prefab = Resources.Load("Prefab/Missle/E2/E2Missle") as GameObject;
        Vector3 target = near.transform.position;
        ObjectPoolManager.createPooled(prefab, target - Vector3.right * 100, Quaternion.identity)
            .GetComponent<E2Missle>().Init(target - Vector3.right * 100, target, 1, 30f, owner.gameObject);
        Engine.RunFor(0.5f);

        Assert.Equal(health - 30f * BaseData.REAL_ATTACK_RATIO[owner.__attackType + near.__armorType], near.__health, 3);
        Assert.Equal(health, far.__health);
    }
}
