/*
 * Animates the commander experience bar after a game: StartUI reads the player's current exp and
 * the parent GameEndUI's reward, sets the starting bar and label, and enables Update one second
 * later. Update fills the bar level by level until the level reached by the total is current, then
 * fills to that level's final fraction, writes the final label, shows the level-up title if a
 * level was gained, and removes the component.
 */
using UnityEngine;

public class CammanderUI : MonoBehaviour {
    
    SpriteText label_exp;
    UIProgressBar bar_exp;
    int prevLevel;
    int nextLevel;
    float targetValue;
    float barSpeed = 0.6f;

    string lv_str;

    int fromExp;
    int addExp;

    int tmpExp;

    bool ifLevelUp = false;

    void Awake() {
        // Stays idle until StartUI has set every field and the delayed Enabled call fires.
        enabled = false;
    }

    /// <summary>
    /// Returns the starting level when the reward crosses at least one level, or -1 otherwise.
    /// </summary>
    public int StartUI() {
        label_exp = transform.Find("Exp").GetComponent<SpriteText>();
        if (GameController._instance.languageMgr.GetLanguage() == LanguageType.ja) {
            label_exp.SetCharacterSize(label_exp.characterSize * 0.8f);
        }
        bar_exp = transform.Find("expBar").GetComponent<UIProgressBar>();

        transform.parent.Find("UpTitle").gameObject.SetActiveRecursively(false);

        fromExp = Player._instance.exp;
        addExp = transform.parent.GetComponent<GameEndUI>()._expAdd;
        prevLevel = Util.GetCommanderLevel(fromExp);

        // Speed is 0.6 per second by default, 1.2 for rewards over 6000 exp, and halved on the
        // no-level-up branch below, so a small reward without a level-up fills at 0.3.
        if (addExp > 6000) {
            barSpeed *= 2;
        }

        tmpExp = fromExp;
        // From here fromExp holds the total after the reward, while tmpExp keeps the starting exp
        // for the label.
        fromExp += addExp;

        nextLevel = Util.GetCommanderLevel(prevLevel, fromExp);
        targetValue = Util.GetLevelProcess(fromExp, nextLevel);

        bar_exp.Value = Util.GetLevelProcess(tmpExp, prevLevel);

        lv_str = GameController._instance.languageMgr.TextStrings["LV"];
        // Level 25 has no next threshold, so "--" is shown, here and in Update.
        if (prevLevel < 25) {
            label_exp.Text = lv_str + prevLevel + " (" + fromExp + "/" + BaseData.EXP_LADDER[prevLevel - 1] + ")";
        }
        else {
            label_exp.Text = lv_str + prevLevel + " (" + fromExp + "/ -- )";
        }

        Debug.Log("from Lv " + prevLevel + "(" + tmpExp + ") to Lv" + nextLevel + "(" + fromExp + ")");

        Invoke("Enabled", 1);

        if (nextLevel > prevLevel) {
            ifLevelUp = true;
            return prevLevel;
        }
        else {
            barSpeed *= 0.5f;
            return -1;
        }

    }

    void Enabled() {
        enabled = true;
    }

    void Update() {


        // Each full bar ends a level: tmpExp moves to that level's threshold, the level steps up
        // and the bar restarts from 0, repeating until prevLevel matches nextLevel.
        if (prevLevel != nextLevel) {
            if (bar_exp.Value == 1) {
                tmpExp = BaseData.EXP_LADDER[prevLevel - 1];
                prevLevel++;
                iTween.PunchPosition(label_exp.gameObject, Vector3.up, 0.3f);
                bar_exp.Value = 0;        
            }
            bar_exp.Value += Time.deltaTime * barSpeed;
            // The shown exp is interpolated as tmpExp plus the level's exp span times the bar
            // fraction, with the span taken from the first two ladder entries at level 1.
            if (prevLevel == 1) {
                label_exp.Text = lv_str + prevLevel + 
                    " (" + (int)(tmpExp + (BaseData.EXP_LADDER[prevLevel] - BaseData.EXP_LADDER[prevLevel - 1]) * bar_exp.Value) + "/" + BaseData.EXP_LADDER[prevLevel - 1] + ")";
            }
            else if (prevLevel < 25) {
                label_exp.Text = lv_str + prevLevel + 
                    " (" + (int)(tmpExp + (BaseData.EXP_LADDER[prevLevel - 1] - BaseData.EXP_LADDER[prevLevel - 2]) * bar_exp.Value) + "/" + BaseData.EXP_LADDER[prevLevel - 1] + ")";
            }
            else {
                label_exp.Text = lv_str + prevLevel + " (" + fromExp + "/ -- )";
            }      
        }
        else {

            if (bar_exp.Value < targetValue) {
                bar_exp.Value += Time.deltaTime * barSpeed;
                if (prevLevel == 1) {
                    label_exp.Text = lv_str + prevLevel + 
                    " (" + (int)(tmpExp + (BaseData.EXP_LADDER[prevLevel] - BaseData.EXP_LADDER[prevLevel - 1]) * bar_exp.Value) + "/" + BaseData.EXP_LADDER[prevLevel - 1] + ")";
                }
                else if (prevLevel < 25) {
                    label_exp.Text = lv_str + prevLevel + 
                    " (" + (int)(tmpExp + (BaseData.EXP_LADDER[prevLevel - 1] - BaseData.EXP_LADDER[prevLevel - 2]) * bar_exp.Value) + "/" + BaseData.EXP_LADDER[prevLevel - 1] + ")";
                }
                else {
                    label_exp.Text = lv_str + prevLevel + " (" + fromExp + "/ -- )";
                }
            }
            else {
                // The target is reached, so the exact total replaces the interpolated figure;
                // Destroy(this) then ends Update for good.
                if (prevLevel < 25) {
                    label_exp.Text = lv_str + prevLevel + " (" + fromExp + "/" + BaseData.EXP_LADDER[prevLevel - 1] + ")";
                }
                else {
                    label_exp.Text = lv_str + prevLevel + " (" + fromExp + "/ -- )";
                }
                RefreshNewCard();
                Destroy(this);
            }     
        }


    }

    void RefreshNewCard() {
        Debug.Log("Refresh Card!");
        // UpTitle was hidden in StartUI and comes back only after a level gain.
        if (ifLevelUp) {
            GameObject upTitle = transform.parent.Find("UpTitle").gameObject;
            upTitle.SetActiveRecursively(true);
            upTitle.transform.Find("Label").gameObject.AddComponent<Spark>().SparkInTime(3);
        }
    }
}
