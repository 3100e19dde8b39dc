/*
 * Holds the player's persistent profile in a component that survives scene loads. Later copies of
 * the component are destroyed in Awake. Awake creates the AchievementMgr and then calls Load,
 * which reads Data.dat from Application.persistentDataPath field by field or falls back to
 * InitPlayer defaults. Save writes the same fields in the same order, so Load and Save must change
 * together. ht_army maps unit codes to "level,exp" strings and ht_skill maps skill codes to ints;
 * both are stored as "key&value" strings.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class Player : MonoBehaviour
{
    /// <summary>
    /// The leading slash supplies the path separator after persistentDataPath.
    /// </summary>
    private const string fileName = "/Data.dat";
    public static Player _instance;
    public string playerName;
    public string playerId;
    public bool ifFirst;
    public int gold;
    public int exp;
    public int medal;
    public int win_online;
    public int lose_online;
    public int player_rank;
    public int killed;
    public byte countryId;
    public int level_Selected;
    /// <summary>
    /// Each slot array has its BaseData length; Save writes a null slot as SLOT_EMPTY, so after a
    /// reload that slot holds SLOT_EMPTY instead of null.
    /// </summary>
    public string[] armySlots;
    public string[] superSlots;
    public string[] skillSlots;

    /// <summary>
    /// Holds one byte per save level, MAX_SAVE_LEVEL in all; InitPlayer marks only the first one as
    /// LEVEL.NEW.
    /// </summary>
    public byte[] levels;

    public bool ifAQAPUnLocked;
    public bool ifBuyPack1;
    public bool ifMusicOn;
    public bool ifSoundOn;

    /// <summary>
    /// Values are "level,exp" strings; the unlock checks below treat a level below 1 as locked.
    /// </summary>
    public Hashtable ht_army;
    public Hashtable ht_skill;

    public double game_version;

    public AchievementMgr achievementMgr;

    public bool isDebug=true;

	void Awake ()
    {
        Debug.Log("Player Init");
        // A second Player removes only its own component and leaves the existing instance in
        // place.
        if (_instance != null && this != _instance)
        {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(this);
        _instance = this;
        // The AchievementMgr must exist before Load, because Load reads ITEMS into it.
        achievementMgr = new AchievementMgr();
        Load();
	}

    void OnDestroy()
    {
        // A duplicate destroyed in Awake leaves the kept player's instance alone.
        if (_instance != this)
        {
            return;
        }
        achievementMgr = null;
        _instance = null;
    }

    /// <summary>
    /// Resets slots, both tables, levels and settings. Other counters such as exp and medal keep
    /// their current values. With _ifFirst false, the starting gold is added to whatever gold
    /// holds, which may include a value read from a file before it failed. Army slot 0 gets "E1".
    /// Skill slots from SLOTS_SKILL_INITIAL_CNT on are locked, and the rest stay null.
    /// </summary>
    public void InitPlayer(bool _ifFirst)
    {
        armySlots = new string[BaseData.SLOTS_ARMY_MAX_CNT];
        superSlots = new string[BaseData.SLOTS_SUPER_MAX_CNT];
        skillSlots = new string[BaseData.SLOTS_SKILL_MAX_CNT];
        armySlots[0] = "E1";
        for (int i = BaseData.SLOTS_SKILL_INITIAL_CNT; i < skillSlots.Length; i++)
        {
            skillSlots[i] = BaseData.SLOT_LOCK;
        }
        ht_army = new Hashtable();
        // Twenty-two army entries are added here, and Load reads back exactly that many; "1,0" is
        // level 1 with no exp and "0,0" is locked.
        ht_army.Add("E1", "1,0");
        ht_army.Add("E2", "1,0");
        ht_army.Add("E3", "0,0");
        ht_army.Add("T1", "1,0");
        ht_army.Add("T2", "0,0");
        ht_army.Add("T3", "0,0");
        ht_army.Add("T4", "0,0");
        ht_army.Add("T5", "0,0");
        ht_army.Add("T6", "0,0");
        ht_army.Add("F1", "0,0");
        ht_army.Add("F2", "0,0");
        ht_army.Add("F3", "0,0");
        ht_army.Add("F4", "0,0");
        ht_army.Add("F5", "0,0");
        ht_army.Add("C2", "1,0");
        ht_army.Add("C3", "0,0");
        ht_army.Add("M1", "1,0");
        ht_army.Add("M2", "1,0");
        ht_army.Add("M3", "0,0");
        ht_army.Add("M4", "0,0");
        ht_army.Add("M5", "0,0");
        ht_army.Add("M6", "0,0");
        ht_skill = new Hashtable();
        // Thirty-two skill entries are added here, matching the count Load reads back.
        ht_skill.Add("I1_1", 0);
        ht_skill.Add("I1_2", 0);
        ht_skill.Add("I1_3", 0);
        ht_skill.Add("I1_4", 0);
        ht_skill.Add("I2_1", 0);
        ht_skill.Add("I2_2", 0);
        ht_skill.Add("I2_3", 0);
        ht_skill.Add("I2_4", 0);
        ht_skill.Add("I3_1", 0);
        ht_skill.Add("I3_2", 0);
        ht_skill.Add("I3_3", 0);
        ht_skill.Add("I3_4", 0);
        ht_skill.Add("I4_1", 0);
        ht_skill.Add("I4_2", 0);
        ht_skill.Add("I4_3", 0);
        ht_skill.Add("I4_4", 0);
        ht_skill.Add("I5_1", 0);
        ht_skill.Add("I5_2", 0);
        ht_skill.Add("I5_3", 0);
        ht_skill.Add("I5_4", 0);
        ht_skill.Add("I6_1", 0);
        ht_skill.Add("I6_2", 0);
        ht_skill.Add("I6_3", 0);
        ht_skill.Add("I6_4", 0);
        ht_skill.Add("I7_1", 0);
        ht_skill.Add("I7_2", 0);
        ht_skill.Add("I7_3", 0);
        ht_skill.Add("I7_4", 0);
        ht_skill.Add("I8_1", 0);
        ht_skill.Add("I8_2", 0);
        ht_skill.Add("I8_3", 0);
        ht_skill.Add("I8_4", 0);
        if (_ifFirst)
        {
            gold = BaseData.PLAYER_INITIAL_GOLD;
            ifFirst = true;
        }
        else
        {
            gold += BaseData.PLAYER_INITIAL_GOLD;
            ifFirst = false;
        }
        levels = new byte[BaseData.MAX_SAVE_LEVEL];
        levels[0] = (byte)BaseData.LEVEL.NEW;
        ifMusicOn = true;
        ifSoundOn = true;
        ifBuyPack1 = false;
        game_version = 1.0;
        
    }

    /// <summary>
    /// Rejects any change that would make gold negative and leaves gold unchanged; with gold 100,
    /// adding -150 returns false.
    /// </summary>
    public bool AddGold(int add)
    {
        if (gold + add < 0)
        {
            return false;
        }
        gold += add;
        return true;
    }

    public string GetFormatGold()
    {
        // N0 formats with group separators and no decimals for the current culture, so 12345
        // becomes "12,345" under en-US.
        return string.Format("{0:N0}", gold);
    }

    /// <summary>
    /// A missing file creates a new player. Any exception while reading, such as a short file or a
    /// bad entry, resets through InitPlayer(false) and rewrites the file.
    /// </summary>
    private void Load()
    {
        string fileFullName = Application.persistentDataPath + fileName;
        FileInfo file = new FileInfo(fileFullName);
        if (!file.Exists)
        {
            Debug.Log("Init New Player");
            InitPlayer(true);
        }
        else
        {
            BinaryReader reader = null;
            FileStream fs = null;
            try
            {
                fs = new FileStream(fileFullName, FileMode.Open);
                reader = new BinaryReader(fs);
                // The read order must mirror Save exactly, since the binary format carries no
                // field names.
                gold = reader.ReadInt32();
                exp = reader.ReadInt32();
                medal = reader.ReadInt32();
                win_online = reader.ReadInt32();
                lose_online = reader.ReadInt32();
                player_rank = reader.ReadInt32();
                killed = reader.ReadInt32();
                countryId = reader.ReadByte();
                ifAQAPUnLocked = reader.ReadBoolean();
                ifBuyPack1 = reader.ReadBoolean();
                game_version = reader.ReadDouble();
                ifMusicOn = reader.ReadBoolean();
                ifSoundOn = reader.ReadBoolean();
                ifFirst = reader.ReadBoolean();
                playerName = reader.ReadString();
                armySlots = new string[BaseData.SLOTS_ARMY_MAX_CNT];
                superSlots = new string[BaseData.SLOTS_SUPER_MAX_CNT];
                skillSlots = new string[BaseData.SLOTS_SKILL_MAX_CNT];
                levels = new byte[BaseData.MAX_SAVE_LEVEL];
                for (int a = 0; a < BaseData.SLOTS_ARMY_MAX_CNT; a++)
                {
                    armySlots[a] = reader.ReadString();
                }
                for (int a = 0; a < BaseData.SLOTS_SUPER_MAX_CNT; a++)
                {
                    superSlots[a] = reader.ReadString();
                }
                for (int a = 0; a < BaseData.SLOTS_SKILL_MAX_CNT; a++)
                {
                    skillSlots[a] = reader.ReadString();
                }
                for (int a = 0; a < BaseData.MAX_SAVE_LEVEL; a++)
                {
                    levels[a] = reader.ReadByte();
                }
                string entry;
                string[] tempSplits;
                ht_army = new Hashtable();
                // The 22 must equal the number of ht_army entries Save writes; splitting "E1&1,0"
                // on '&' gives "E1" and "1,0".
                for (int i = 0; i < 22; i++)
                {
                    entry = reader.ReadString();
                    tempSplits = entry.Split('&');
                    ht_army.Add(tempSplits[0], tempSplits[1]);
                }
                ht_skill = new Hashtable();
                for (int i = 0; i < 32; i++)
                {
                    entry = reader.ReadString();
                    tempSplits = entry.Split('&');
                    // Skill values come back as ints; a non-numeric value throws and falls into
                    // the reset path.
                    ht_skill.Add(tempSplits[0], int.Parse(tempSplits[1]));
                }
                for (int i = 0; i < achievementMgr.ITEMS.Length; i++)
                {
                    achievementMgr.ITEMS[i] = reader.ReadBoolean();
                }
            }
            catch (System.Exception)
            {
                // The streams are closed before Save, so that Save can recreate the same file.
                if (fs != null)
                {
                    fs.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
                InitPlayer(false);
                Save();
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }
    }

    /// <summary>
    /// FileMode.Create truncates any existing file. Exceptions are only logged, so a write that
    /// fails midway can leave a short file, which the next Load treats as corrupt. Hashtable order
    /// does not matter, because Load reads the keys back from each entry.
    /// </summary>
    public void Save()
    {
        string fileFullName = Application.persistentDataPath + fileName;
        FileStream fileStream=null;
        BinaryWriter writer=null;
        try
        {
            fileStream = new FileStream(fileFullName, FileMode.Create);
            writer = new BinaryWriter(fileStream);
            writer.Write(gold);
            writer.Write(exp);
            writer.Write(medal);
            writer.Write(win_online);
            writer.Write(lose_online);
            writer.Write(player_rank);
            writer.Write(killed);
            writer.Write(countryId);
            writer.Write(ifAQAPUnLocked);
            writer.Write(ifBuyPack1);
            writer.Write(game_version);
            writer.Write(ifMusicOn);
            writer.Write(ifSoundOn);
            writer.Write(ifFirst);
            writer.Write(playerName);
            for (int i = 0; i < BaseData.SLOTS_ARMY_MAX_CNT; i++)
            {
                // BinaryWriter cannot write a null string, so empty slots are written as
                // SLOT_EMPTY.
                if (armySlots[i] == null)
                {
                    writer.Write(BaseData.SLOT_EMPTY);
                    continue;
                }
                writer.Write(armySlots[i]);
            }
            for (int i = 0; i < BaseData.SLOTS_SUPER_MAX_CNT; i++)
            {
                if (superSlots[i] == null)
                {
                    writer.Write(BaseData.SLOT_EMPTY);
                    continue;
                }
                writer.Write(superSlots[i]);
            }
            for (int i = 0; i < BaseData.SLOTS_SKILL_MAX_CNT; i++)
            {
                if (skillSlots[i] == null)
                {
                    writer.Write(BaseData.SLOT_EMPTY);
                    continue;
                }
                writer.Write(skillSlots[i]);
            }
            for (int i = 0; i < BaseData.MAX_SAVE_LEVEL; i++)
            {
                writer.Write(levels[i]);
            }
            foreach (DictionaryEntry ht in ht_army)
            {
                writer.Write(ht.Key + "&" + ht.Value);
            }
            foreach (DictionaryEntry ht in ht_skill)
            {
                writer.Write(ht.Key + "&" + ht.Value);
            }
            for (int i = 0; i < achievementMgr.ITEMS.Length; i++)
            {
                writer.Write(achievementMgr.ITEMS[i]);
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex);
        }
        finally
        {
            if (fileStream != null)
            {
                fileStream.Close();
            }
            if (writer != null)
            {
                writer.Close();
            }
        }
    }

    /// <summary>
    /// Deletes only the file; the in-memory fields stay as they are until the next Load, which
    /// would start a new player.
    /// </summary>
    public void ClearSave()
    {
        string fileFullName = Application.persistentDataPath + fileName;
        FileInfo file = new FileInfo(fileFullName);
        if (file.Exists)
        {
            File.Delete(fileFullName);
        }
    }

    /// <summary>
    /// Returns false at the first army entry whose level part is below 1; an empty table gives
    /// true.
    /// </summary>
    public bool ifUnlockAllArmy()
    {
        bool result = true;
        string[] tempSplits;
        foreach (DictionaryEntry ht in ht_army)
        {
            tempSplits = ((string)ht.Value).Split(',');
            if (int.Parse(tempSplits[0])<1)
            {
                Debug.Log(ht.Key + "is Lock");
                result = false;
                break;
            }
        }
        Debug.Log("if UnlockAll " + result);
        return result;
    }

    /// <summary>
    /// Same scan as above, but each level must reach MAX_LEVEL_INSHOP.
    /// </summary>
    public bool ifUpgradeAllArmy()
    {
        bool result = true;
        string[] tempSplits;
        foreach (DictionaryEntry ht in ht_army)
        {
            tempSplits = ((string)ht.Value).Split(',');
            if (int.Parse(tempSplits[0]) < BaseData.MAX_LEVEL_INSHOP)
            {
                result = false;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// This only changes the flag; it reaches the file on the next Save.
    /// </summary>
    public void SetMusic(bool isOn)
    {
        ifMusicOn = isOn;
    }
    public void SetSound(bool isOn)
    {
        ifSoundOn = isOn;
    }
    
}
