/*
 * Tests missile and super weapon damage and flight: an E2 missile's blast range and damage ratio,
 * the M2 anti-air missile homing on a plane, a falling M2_Fly, and the M6 carpet bomber's own
 * attack. Spawn adds a level 1 unit to a team at a given position. Damage is checked against the
 * health read before the hit, scaled by BaseData.REAL_ATTACK_RATIO indexed by attack type plus
 * armor type.
 */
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
        // far stands three blast ranges beyond near, outside a blast centred on near.
        BaseBody far = Spawn(TeamB._instance, "E1", new Vector3(2000 + 3 * E2Missle.EXPLO_RANGE, 0, 0));
        Engine.RunFor(1.1f);
        // Health is read after 1.1 seconds of frames, so any later change comes from the missile.
        float health = near.__health;

        GameObject prefab = Resources.Load("Prefab/Missle/E2/E2Missle") as GameObject;
        Vector3 target = near.transform.position;
        // The 30 given to Init is the damage before the ratio, and the owner's attack type picks
        // the ratio.
        ObjectPoolManager.createPooled(prefab, target - Vector3.right * 100, Quaternion.identity)
            .GetComponent<E2Missle>().Init(target - Vector3.right * 100, target, 1, 30f, owner.gameObject);
        Engine.RunFor(0.5f);

        Assert.Equal(health - 30f * BaseData.REAL_ATTACK_RATIO[owner.__attackType + near.__armorType], near.__health, 3);
        Assert.Equal(health, far.__health);
    }

    [Fact]
    public void TheEnemysAntiAirMissileKeepsItsNoseOnThePlaneItLockedOntoAndAFallingOneFliesItsSpeedASecond()
    {
        Battle.Start(GameController.BattleMode.Champion);
        GameObject plane = new GameObject("plane");
        plane.AddComponent<BoxCollider>().size = new Vector3(20, 20, 10);
        plane.layer = BaseData.LAYER_VALUE_A;
        plane.tag = BaseData.SKY_TAG;
        plane.transform.position = new Vector3(3700, 150, 0);
        M2 m2 = ObjectPoolManager.createPooled(Battle.Prefab("Prefab/Super/M2", typeof(M2)), Vector3.zero, Quaternion.identity).GetComponent<M2>();
        m2.Init(1, -1, Vector3.zero);
        // Steps for at most 100 frames, until the missile deactivates, and checks each frame that
        // its nose points within 45 degrees of the plane.
        for (int i = 0; i < 100 && m2.gameObject.active; i++)
        {
            Engine.Step();
            // The sprite is mirrored, so its nose is the missile's left.
            Assert.InRange(Vector3.Angle(-m2.transform.right, plane.transform.position - m2.transform.position), 0f, 45f);
        }
        Assert.False(m2.gameObject.active);

        new GameObject("MissleTar").transform.position = new Vector3(-1000, 50, 0);
        M2_Fly fly = new GameObject("M2_Fly").AddComponent<M2_Fly>();
        Engine.RunFor(0.5f);
        // After 0.5 seconds, a missile flying 800 a second toward MissleTar is near x -400, give
        // or take 20.
        Assert.InRange(fly.transform.position.x, -0.5f * 800 - 20, -0.5f * 800 + 20);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheCarpetBomberHitsWithItsOwnAttack()
    {
        Battle.Start(GameController.BattleMode.Champion);
        Battle.Prefab("Prefab/Super/M6", typeof(PackedSprite), typeof(M6));
        Battle.Prefab("Prefab/Super/Aircraft", typeof(PackedSprite), typeof(Aircraft));
        BaseBody enemy = Spawn(TeamB._instance, "E1", new Vector3(2000, 0, 0));
        // ForceStop keeps the enemy in place under the bomber, and its health is set to 1000 after
        // the settling frames.
        enemy.ForceStop(true);
        Engine.RunFor(1.1f);
        float health = enemy.__health = 1000;

        SuperWeaponMaker.MakeSuperWeaponByName("M6", 1, 1, enemy.transform.position);
        // Runs frames, at most 1000, until the first hit lowers the enemy's health.
        for (int i = 0; i < 1000 && enemy.__health == health; i++) Engine.Step();
        // 75 + 0.1 * 75 * 2 * 0.5 = 82.5. This is scaled by the ratio for ATTACK_TYPE_Z, the
        // bomber's own attack type, against the enemy's armor.
        float attack = 75 + 0.1f * 75 * 2 * 0.5f;
        Assert.Equal(health - attack * BaseData.REAL_ATTACK_RATIO[BaseData.ATTACK_TYPE_Z + enemy.__armorType], enemy.__health, 3);
        Assert.Empty(Engine.Errors);
    }
}
