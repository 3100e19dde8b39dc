/*
 * Builds the shop's grid of unit buttons and super-unit buttons from prefabs, then keeps their
 * level labels, lock overlays and selection marker in step with what the player taps. InitBtns
 * picks a name list by the player's country and creates one button under this transform for each
 * prefab it finds. It hooks every button to BtnClickDelegate. A first tap on a button shows its
 * info and moves the shared select sprite onto it; a second tap on the same button opens an unlock
 * or upgrade prompt. Each button's GameObject is named after its unit, which is how the later
 * lookups by transform.Find reach it.
 */
using UnityEngine;

public class ArmyBtnsControl : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null while no instance is alive.
    /// </summary>
    public static ArmyBtnsControl instance;
    /// <summary>
    /// Buttons per row; the seventh loaded button starts the next row.
    /// </summary>
    private const int COLUMN_COUNT = 6;
    /// <summary>
    /// Grid origin and spacing in unscaled units. InitBtns multiplies each by gameResolution and
    /// truncates to int, so at resolution 2 the first button sits at (-500, 280) and neighbours are
    /// 200 apart.
    /// </summary>
    private const int START_X = -250;
    private const int START_Y = 140;
    private const int GAP_X = 100;
    private const int GAP_Y = 100;

    /// <summary>
    /// Vertical offset of the level label from the button centre, scaled by gameResolution like the
    /// grid constants.
    /// </summary>
    private const int Y_OFFSET = -40;

    /// <summary>
    /// Tapping a button whose name already matches this is treated as the double tap that opens the
    /// upgrade prompt.
    /// </summary>
    private string _name;//current select

    private void OnDestroy()
    {
        instance = null;
    }

    private void Awake()
    {
        instance = this;
    }

    public void InitBtns()
    {
        int startX = (int)(START_X * GameController._instance.gameResolution);
        int startY = (int)(START_Y * GameController._instance.gameResolution);
        int gapX = (int)(GAP_X * GameController._instance.gameResolution);
        int gapY = (int)(GAP_Y * GameController._instance.gameResolution);
        int columnCount = COLUMN_COUNT;

        // Column and row of the next button. They advance only when a prefab actually loads, so a
        // missing prefab leaves no gap in the grid.
        int c = 0;
        int r = 0;
        // Label offset shared by every button: 38 to the right and Y_OFFSET down, both scaled, and
        // one unit toward -z from the button.
        Vector3 costOffs = new Vector3(38 * GameController._instance.gameResolution, Y_OFFSET * GameController._instance.gameResolution, -1);

        string[] ArmyBtnNames = null;
        // Each country gets eleven unit names, which fill six columns on the first row and five on
        // the second. Any other id logs an error and falls back to the same list as country 1, so
        // the grid is not left empty.
        switch (Player._instance.countryId)
        {
            case 1: ArmyBtnNames = new string[] { "E1", "E2", "E3", "T1", "T3", "T2", "F2", "F4", "F5", "C2", "C3"}; break;
            case 2: ArmyBtnNames = new string[] { "E1", "E2", "E3", "T1", "T2", "F1", "T5", "F4", "F5", "C2", "C3"}; break;
            case 3: ArmyBtnNames = new string[] { "E1", "E2", "E3", "T1", "T3", "F1", "T4", "F4", "F5", "C2", "C3"}; break;
            case 4: ArmyBtnNames = new string[] { "E1", "E2", "E3", "T1", "T3", "T2", "F1", "T6", "F3", "C2", "C3"}; break;
            default: Debug.LogError("No Country!"); ArmyBtnNames = new string[] { "E1", "E2", "E3", "T1", "T3", "T2", "F2", "F4", "F5", "C2", "C3"}; break;
        }
        for (int i = 0; i < ArmyBtnNames.Length; i++)
        {
            // Prefabs are looked up by name under Resources. A null result skips the whole entry,
            // including the grid advance.
            GameObject btnPerfs = (GameObject)Resources.Load("Prefab/GUI/Out/ShopArmy/Army/" + ArmyBtnNames[i]);
            if (btnPerfs != null)
            {
                GameObject tObj = (GameObject)Instantiate(btnPerfs);
                // ShowInfoByName, UnlockArmyByName and UpgradeArmyByName find the button by this
                // name, and BtnClickDelegate compares it with _name.
                tObj.name = ArmyBtnNames[i];
                tObj.transform.parent = transform;
                // At resolution 1, the eighth loaded button has c=1 and r=1, so it lands at (-150,
                // 40, -5).
                tObj.transform.localPosition = new Vector3(startX + gapX * c, startY - gapY * r, -5);
                tObj.GetComponent<UIButton>().AddInputDelegate(BtnClickDelegate);

                // The prefab needs a child named cost that carries a SpriteText. Despite its name,
                // this label shows the unit's level.
                SpriteText costText = tObj.transform.Find("cost").GetComponent<SpriteText>();
                Util.ConfigTextWithSourceSize(costText, FontType.Inail);
                costText.anchor = SpriteText.Anchor_Pos.Lower_Right;
                costText.transform.localPosition = costOffs;

                // A level above zero means the unit is unlocked and is shown as Lv plus the
                // number; zero or less leaves the label empty.
                int curArmyLevel = Util.GetArmyLevelByName(ArmyBtnNames[i]);
                if (curArmyLevel > 0)
                {
                    costText.Text = "Lv" + curArmyLevel;
                }
                else
                {
                    costText.Text = string.Empty;
                }

                int armyLv = Util.GetArmyLevelByName(ArmyBtnNames[i]);
                // Units below level 1 get a LockSprite child. UnlockArmyByName removes it by that
                // exact name.
                if (armyLv < 1)
                {
                    GameObject tempObj = (GameObject)Instantiate(Resources.Load("Prefab/GUI/Out/LockSprite"));
                    tempObj.name = "LockSprite";
                    tempObj.transform.parent = tObj.transform;
                    tempObj.transform.localPosition = -Vector3.forward;
                    if (GameController._instance.deviceGen == GameController.DeviceGen._1x)
                    {
                        tempObj.GetComponent<PackedSprite>().SetSize(tempObj.GetComponent<PackedSprite>().width * GameController._instance.gameResolution, tempObj.GetComponent<PackedSprite>().height * GameController._instance.gameResolution);
                    }
                }

                // Only on the _1x device generation are the button, label and lock sprite sizes
                // multiplied by gameResolution; other generations keep the prefab sizes.
                if (GameController._instance.deviceGen == GameController.DeviceGen._1x)
                {
                    tObj.GetComponent<UIButton>().SetSize(tObj.GetComponent<UIButton>().width * GameController._instance.gameResolution, tObj.GetComponent<UIButton>().height * GameController._instance.gameResolution);
                    costText.SetCharacterSize(costText.characterSize * GameController._instance.gameResolution);
                }

                // Wraps to a new row after COLUMN_COUNT buttons.
                c += 1;
                if (c >= columnCount)
                {
                    c = 0;
                    r += 1;
                }
            }


        }

        //init super btn
        startX = (int)(START_X * GameController._instance.gameResolution);
        // Super buttons use the same columns and spacing as the unit buttons. Their row and column
        // counts restart, and they begin at y -125 (scaled), below the unit grid.
        startY = (int)(-125 * GameController._instance.gameResolution);
        c = 0;
        r = 0;
        // Every country gets the same six names, which exactly fill one row of six columns.
        string[] SuperBtnNames = new string[] { "M1", "M2", "M3", "M4", "M5", "M6"};
        for (int i = 0; i < SuperBtnNames.Length; i++)
        {
            GameObject btnPerfs = (GameObject)Resources.Load("Prefab/GUI/Out/ShopArmy/Super/" + SuperBtnNames[i]);
            if (btnPerfs != null)
            {
                GameObject tObj = (GameObject)Instantiate(btnPerfs);
                tObj.name = SuperBtnNames[i];
                tObj.transform.parent = transform;
                tObj.transform.localPosition = new Vector3(startX + gapX * c, startY - gapY * r, -5);
                // Shares the handler with the unit buttons, so _name may hold either kind of name.
                tObj.GetComponent<UIButton>().AddInputDelegate(BtnClickDelegate);

                SpriteText costText = tObj.transform.Find("cost").GetComponent<SpriteText>();
                Util.ConfigTextWithSourceSize(costText, FontType.Inail);
                costText.anchor = SpriteText.Anchor_Pos.Lower_Right;
                costText.transform.localPosition = costOffs;

                int curArmyLevel = Util.GetArmyLevelByName(SuperBtnNames[i]);
                if (curArmyLevel > 0)
                {
                    costText.Text = "Lv" + curArmyLevel;
                }
                else
                {
                    costText.Text = string.Empty;
                }

                int armyLv = Util.GetArmyLevelByName(SuperBtnNames[i]);
                if (armyLv < 1)
                {
                    GameObject tempObj = (GameObject)Instantiate(Resources.Load("Prefab/GUI/Out/LockSprite"));
                    tempObj.name = "LockSprite";
                    tempObj.transform.parent = tObj.transform;
                    tempObj.transform.localPosition = -Vector3.forward;
                    if (GameController._instance.deviceGen == GameController.DeviceGen._1x)
                    {
                        tempObj.GetComponent<PackedSprite>().SetSize(tempObj.GetComponent<PackedSprite>().width * GameController._instance.gameResolution, tempObj.GetComponent<PackedSprite>().height * GameController._instance.gameResolution);
                    }
                }

                if (GameController._instance.deviceGen == GameController.DeviceGen._1x)
                {
                    tObj.GetComponent<UIButton>().SetSize(tObj.GetComponent<UIButton>().width * GameController._instance.gameResolution, tObj.GetComponent<UIButton>().height * GameController._instance.gameResolution);
                    costText.SetCharacterSize(costText.characterSize * GameController._instance.gameResolution);
                }

                c += 1;
                if (c >= columnCount)
                {
                    c = 0;
                    r += 1;
                }
            }
        }
    }

    /// <summary>
    /// Only TAP events act. Tapping the already selected button opens PopUpgradePanel and logs a
    /// double-click event through FlurryManager. Tapping a different button stores its name and
    /// calls ShowInfoByName. _name is not cleared here, so any two taps on the same button count,
    /// however far apart they are.
    /// </summary>
    public void BtnClickDelegate(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            if (_name == ptr.targetObj.name)
            {
                //double tap will pop upgrade window
                PopUpgradePanel(_name);
                FlurryManager.DoubleClickUpgrade();
            }
            else
            {
                _name = ptr.targetObj.name;
                ShowInfoByName(_name);
            }
        }
    }

    /// <summary>
    /// Refreshes the info panel for the named unit, then reparents the shared selection sprite onto
    /// that button, one unit toward -z. The parameter hides the _name field, so the field is not
    /// changed here.
    /// </summary>
    public void ShowInfoByName(string _name)
    {
        ArmyInfoControl.instance.RefreshArmy(_name);

        // If no child has this name, Find returns null and the selection sprite is moved to the
        // scene root.
        Transform sp = transform.Find(_name);
        ShopUI.instance.selectSpriteTrans.parent = sp;
        ShopUI.instance.selectSpriteTrans.localPosition = -Vector3.forward;
    }

    /// <summary>
    /// Puts the selection sprite back on the unit ArmyInfoControl currently shows and refreshes its
    /// gold display; _name is left as it was.
    /// </summary>
    public void RefreshSelect()
    {
        string _name = ArmyInfoControl.instance.currentArmyName;
        ArmyInfoControl.instance.RefreshGold();

        Transform sp = transform.Find(_name);
        ShopUI.instance.selectSpriteTrans.parent = sp;
        ShopUI.instance.selectSpriteTrans.localPosition = -Vector3.forward;
    }

    /// <summary>
    /// Removes the lock overlay if there is one and sets the label to Lv1. A button that has no
    /// LockSprite is skipped quietly.
    /// </summary>
    public void UnlockArmyByName(string _name)
    {
        Transform _trans = transform.Find(_name + "/LockSprite");
        if (_trans != null)
        {
            Destroy(_trans.gameObject);
        }

        SpriteText currentArmyText = transform.Find(_name + "/cost").GetComponent<SpriteText>();
        currentArmyText.Text = "Lv1";
    }

    /// <summary>
    /// Writes the given level to the label without checking it against Util.GetArmyLevelByName.
    /// </summary>
    public void UpgradeArmyByName(string _name, int _level)
    {
        SpriteText currentArmyText = transform.Find(_name + "/cost").GetComponent<SpriteText>();
        currentArmyText.Text = "Lv" + _level;
    }

    /// <summary>
    /// Picks the prompt from the current level. At or above BaseData.MAX_LEVEL_INSHOP it shows only
    /// a max-level notice with OK. Below that it offers unlock for levels under 1, and upgrade
    /// otherwise. The confirm button of either prompt calls UpgradeByName on ArmyInfoControl.
    /// </summary>
    private void PopUpgradePanel(string armyName)
    {
        int armyLv = Util.GetArmyLevelByName(armyName);

        if (armyLv >= BaseData.MAX_LEVEL_INSHOP)
        {
            ShopUI.instance.PopWarnInfo(GameController._instance.languageMgr.TextStrings["LEVEL_MAX"], "OK", "CloseWarnInfo", ShopUI.instance, null, null, null);
            return;
        }
        else
        {
            // The localized entry may hold several names separated by &. When it does, countryId
            // indexes the parts, so countryId 2 picks the third part; a single entry is used as it
            // is.
            string[] superArmyNameList = GameController._instance.languageMgr.TextStrings[armyName].Split('&');
            string innerArmyName = string.Empty;
            string msg = string.Empty;
            string okText = string.Empty;
            if (superArmyNameList.Length > 1)
            {
                innerArmyName = superArmyNameList[Player._instance.countryId];
            }
            else
            {
                innerArmyName = superArmyNameList[0];
            }

            if (armyLv < 1)
            {
                // CONFIRM_LOCK and CONFIRM_UP are format strings that take the unit name as {0}.
                msg = string.Format(GameController._instance.languageMgr.TextStrings["CONFIRM_LOCK"], innerArmyName);
                okText = GameController._instance.languageMgr.TextStrings["UNLOCK"];
            }
            else
            {
                msg = string.Format(GameController._instance.languageMgr.TextStrings["CONFIRM_UP"], innerArmyName);
                okText = GameController._instance.languageMgr.TextStrings["UPGRADE"];
            }

            // Cancel calls CloseWarnInfo on ShopUI, and the confirm button calls UpgradeByName on
            // ArmyInfoControl. Both names are passed as strings, so renaming either method gives
            // no compile error here.
            ShopUI.instance.PopWarnInfo(msg, GameController._instance.languageMgr.TextStrings["CANCEL"], "CloseWarnInfo", ShopUI.instance, okText, "UpgradeByName", ArmyInfoControl.instance);
        }
    }
}
