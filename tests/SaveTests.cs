/*
 * Saves a player, restarts with Engine.Reset and a new game controller, and reads the loaded
 * player back. The first test checks that each kind of progress set before saving returns. The
 * second cuts the end off the save file and checks which fields survive. It also checks that the
 * load rewrote the file whole.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests : EngineTest
{
    static Player Restart()
    {
        Engine.Reset();
        Startup.CreateGameController();
        return Player._instance;
    }

    [Fact]
    public void SavedProgressComesBackAtTheNextStart()
    {
        Startup.CreateGameController();
        Player p = Player._instance;
        p.playerName = "Ann";
        p.exp = 900;
        p.countryId = 3;
        p.armySlots[1] = "E3";
        p.superSlots[0] = "M1";
        p.skillSlots[0] = "I2_1";
        p.ht_army["E3"] = "2,100";
        p.ht_skill["I2_1"] = 3;
        p.levels[1] = (byte)BaseData.LEVEL.DONE_1_0_1;
        p.achievementMgr.ReportAchievement(AchievementMgr.ACHIEVEMENT.WELCOME);
        p.ifMusicOn = false;
        p.Save();

        p = Restart();

        Assert.Equal(900, p.exp);
        Assert.Equal(3, p.countryId);
        // Slots that were not set come back with their defaults: E1 in the first army slot, SLOT
        // for open slots, and LOCK for the last two skill slots.
        Assert.Equal(new[] { "E1", "E3", "SLOT", "SLOT", "SLOT", "SLOT" }, p.armySlots);
        Assert.Equal(new[] { "M1", "SLOT", "SLOT" }, p.superSlots);
        Assert.Equal(new[] { "I2_1", "SLOT", "LOCK", "LOCK" }, p.skillSlots);
        Assert.Equal("2,100", p.ht_army["E3"]);
        Assert.Equal(3, p.ht_skill["I2_1"]);
        Assert.Equal((byte)BaseData.LEVEL.DONE_1_0_1, p.levels[1]);
        Assert.True(p.achievementMgr.GetAchievement(AchievementMgr.ACHIEVEMENT.WELCOME));
        Assert.False(p.ifMusicOn);
    }

    [Fact]
    public void ACutShortSaveResetsTheProgressAndIsWrittenAnewWhole()
    {
        Startup.CreateGameController();
        Player p = Player._instance;
        p.playerName = "Ann";
        p.gold = 500;
        p.armySlots[1] = "E2";
        p.ht_army["E3"] = "3,0";
        p.levels[1] = (byte)BaseData.LEVEL.NEW;
        p.Save();
        string file = Path.Combine(Application.persistentDataPath, "Data.dat");
        byte[] saved = File.ReadAllBytes(file);
        // Cut inside the skill table, past the name, the slots and the levels.
        File.WriteAllBytes(file, saved.Take(saved.Length - 20).ToArray());

        p = Restart();

        // Name and gold survive the cut. The slots, the unit table and the levels come back reset,
        // though the cut lies after them.
        Assert.Equal("Ann", p.playerName);
        Assert.Equal(500, p.gold);
        Assert.Null(p.armySlots[1]);
        Assert.Equal("0,0", p.ht_army["E3"]);
        Assert.Equal((byte)BaseData.LEVEL.LOCK, p.levels[1]);
        // These bytes are the file as the load left it.
        byte[] rewritten = File.ReadAllBytes(file);
        p.Save();
        // Saving again gives the same bytes, so the load had already written a complete file.
        Assert.Equal(File.ReadAllBytes(file), rewritten);
    }
}
