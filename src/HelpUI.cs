/*
 * Drives a step-by-step tutorial panel. Each public PopUIHelp call, and PopUIEnd, moves one shared
 * title label, one typed intro label and a pointer sprite under a help sub-panel (H1 to H6). It
 * then positions them, brings that panel in through the UIPanelManager and starts typing a
 * localized string. Later calls in a group, such as PopUIHelp4_2, only change the animation and
 * the text, so the labels stay under whichever panel the last re-parenting call chose. Awake finds
 * the labels, attaches the typing component and hides Basecamps; Start applies the fonts, the
 * per-device layout and a delayed slide-in.
 */
using UnityEngine;
using System;
using System.Collections;

public class HelpUI : MonoBehaviour
{
    /// <summary>
    /// UIPanelManager on this same object; BringIn shows one of its named child panels.
    /// </summary>
    private UIPanelManager panelMgr;

    /// <summary>
    /// Shared material whose texture is loaded at run time in Awake and cleared again in OnDestroy.
    /// </summary>
    public Material helpMat;

	// Use this for initialization
	void Awake()
    {
        panelMgr = GetComponent<UIPanelManager>();

        // The texture is loaded only when the material has none, from the Resources path
        // Atlas/<resolutionAppend>/<material name>; the 'as Texture' cast yields null if the asset
        // is missing or is not a texture.
        if (helpMat.mainTexture == null)
        {
            helpMat.mainTexture = Resources.Load("Atlas/" + GameController._instance.resolutionAppend + "/" + helpMat.name) as Texture;
        }

        _introText = transform.Find("Label_Intro").GetComponent<SpriteText>();
        _titleText = transform.Find("Label_Title").GetComponent<SpriteText>();

        _pointTrans = transform.Find("Sprite_Point");

        // TypeEffect is added at run time so that every StartType call below types its text into
        // the intro label.
        _typer = _introText.gameObject.AddComponent<TypeEffect>();

        // Every child sprite is pointed at the UI manager's camera so it renders together with the
        // rest of the UI.
        SpriteRoot[] sprs = GetComponentsInChildren<SpriteRoot>();
        foreach (SpriteRoot spr in sprs)
        {
            spr.RenderCamera = UIMgr._instance.camera;
        }

        // GameObject.Find only returns active objects, so Basecamps must be active in the scene at
        // this point; it stays hidden until PopUIHelp6_2 turns it back on.
        basecampObj = GameObject.Find("Basecamps");

        basecampObj.SetActiveRecursively(false);

    }

    void Start()
    {
        SpriteText[] texts = transform.GetComponentsInChildren<SpriteText>();
        foreach (SpriteText text in texts)
        {
            // Fonts are sorted by the sixth character of their name: 'I' gets FontType.Inail, and
            // any other character gets FontType.Usaf.
            if (text.font.name[5] == 'I')
            {
                Util.ConfigTextWithSourceSize(text, FontType.Inail);
            }
            else
            {
                Util.ConfigTextWithSourceSize(text, FontType.Usaf);
            }
        }


        // Re-parenting under GamePanel comes before the position writes below, because
        // localPosition is measured from the new parent.
        transform.parent = UIMgr._instance.transform.Find("GamePanel");

        // The panel starts off to the side and is later tweened to x. At gameResolution 2 it
        // starts at -1400 and ends at -694.
        transform.localPosition = new Vector3(-700.0f * GameController._instance.gameResolution, 66.0f * GameController._instance.gameResolution, 50.0f);
        float x = -347.0f * GameController._instance.gameResolution;

        // Vector3 is a struct, so popu_pos is a copy; the edited value only takes effect when it
        // is written back after the device branches.
        Vector3 popu_pos = transform.parent.Find("Label_Popu").localPosition;
        popu_pos.x = 424.0f * GameController._instance.gameResolution;

        if (GameController._instance.deviceGen == GameController.DeviceGen._1x)
        {
            Util.ResetUI(transform);

            // On _1x the intro width is scaled here as well, because the typed text wraps against
            // maxWidth.
            _introText.maxWidth *= GameController._instance.gameResolution;
        }
        else if (GameController._instance.deviceGen == GameController.DeviceGen._hd)
        {
            // On HD the background is moved to y 44 and resized to 266 by 600. Each sub-panel also
            // gets TransitionPad on its first transition, so it shifts up once it has come in.
            PackedSprite bg = transform.Find("BG").GetComponent<PackedSprite>();
            bg.transform.localPosition = Vector3.up * 44.0f;

            bg.SetSize(266.0f, 600.0f);

            UIPanel[] panels = GetComponentsInChildren<UIPanel>();
            EZTransition trans;
            foreach (UIPanel panel in panels)
            {
                trans = panel.GetTransition(0);
                trans.AddTransitionEndDelegate(new EZTransition.OnTransitionEndDelegate(TransitionPad));
            }

            transform.Find("Sprite_Line").localPosition = new Vector3(0.0f, 270.0f, -20.0f);
        }
        else if (GameController._instance.deviceGen == GameController.DeviceGen._kindle)
        {
            // Kindle uses fixed, unscaled values: the target x is -380 and Label_Popu sits at x
            // 460. A 580-pixel-high screen moves the panel down 70 units, and any other height
            // moves it down 41.
            if (Screen.height == 580)
            {
                x = -380;
                popu_pos.x = 460.0f;
                transform.Translate(-Vector3.up * 70.0f);
            }
            else
            {
                x = -380;
                popu_pos.x = 460.0f;
                transform.Translate(-Vector3.up * 41.0f);
            }
        }

        transform.parent.Find("Label_Popu").localPosition = popu_pos;

        // After a 3.5 s delay, iTween slides the panel to x over 0.5 s, using either the default
        // value or the device value set above.
        iTween.MoveTo(gameObject, iTween.Hash("x", x, "time", 0.5f, "delay", 3.5f));

    }

    /// <summary>
    /// End-of-transition callback, registered only on HD; it moves the panel that finished its
    /// transition up 80 units along its own up axis.
    /// </summary>
    void TransitionPad(EZTransition transition)
    {
        Debug.Log("!!!!");

        transition.MainSubject.transform.Translate(Vector3.up * 80.0f);

    }

    /// <summary>
    /// Clearing the texture means the next Awake finds it null and reloads it for the resolution in
    /// effect at that time.
    /// </summary>
    void OnDestroy()
    {
        helpMat.mainTexture = null;
    }

    /// <summary>
    /// Opens help step 1: the labels and pointer move under H1, H1's sprite plays animation 0, and
    /// the title and first body text are set.
    /// </summary>
    public void PopUIHelp1_1()
    {
        StartCoroutine(ShowPoint());

        _titleText.transform.parent = transform.Find("H1");
        _introText.transform.parent = transform.Find("H1");
        _pointTrans.transform.parent = transform.Find("H1");

        _titleText.transform.localPosition = new Vector3(0.0f, 195.0f * GameController._instance.gameResolution, -1.0f);
        _introText.transform.localPosition = new Vector3(-110.0f * GameController._instance.gameResolution, -20.0f * GameController._instance.gameResolution, -1.0f);

        // The pointer sits 12 units (scaled) below the intro text, whose y is already scaled, and a
        // little to its left, so it marks where the typed text begins.
        _pointTrans.localPosition = new Vector3(-122, -12, -1.0f) * GameController._instance.gameResolution + Vector3.up * _introText.transform.localPosition.y;

        transform.Find("H1/Sprite1").GetComponent<PackedSprite>().DoAnim(0);

        // BringIn is called after the children are placed, so H1 comes in with them already in
        // position.
        panelMgr.BringIn("H1");

        _titleText.Text = GameController._instance.languageMgr.TextStrings["HELP_1"];

        _typer.StartType(GameController._instance.languageMgr.TextStrings["HELP_1_1"]);
    }

    /// <summary>
    /// Relies on the H1 parenting done by PopUIHelp1_1; it switches the sprite to animation 1,
    /// resets the intro position and types the second text.
    /// </summary>
    public void PopUIHelp1_2()
    {
        StartCoroutine(ShowPoint());

        transform.Find("H1/Sprite1").GetComponent<PackedSprite>().DoAnim(1);

        _introText.transform.localPosition = new Vector3(-110.0f, -20.0f, -1.0f) * GameController._instance.gameResolution;

        _pointTrans.localPosition = new Vector3(-122, -12, -1.0f) * GameController._instance.gameResolution + Vector3.up * _introText.transform.localPosition.y;

        _typer.StartType(GameController._instance.languageMgr.TextStrings["HELP_1_2"]);
    }

    public void PopUIHelp2_1()
    {
        StartCoroutine(ShowPoint());

        _titleText.transform.parent = transform.Find("H2");
        _introText.transform.parent = transform.Find("H2");
        _pointTrans.transform.parent = transform.Find("H2");


        _titleText.transform.localPosition = new Vector3(0.0f, 195.0f, -1.0f) * GameController._instance.gameResolution;
        _introText.transform.localPosition = new Vector3(-110.0f, -20.0f, -1.0f) * GameController._instance.gameResolution;

        _pointTrans.localPosition = new Vector3(-122, -12, -1.0f) * GameController._instance.gameResolution + Vector3.up * _introText.transform.localPosition.y; ;

        panelMgr.BringIn("H2");

        _titleText.Text = GameController._instance.languageMgr.TextStrings["HELP_2"];

        _typer.StartType(GameController._instance.languageMgr.TextStrings["HELP_2_1"]);
    }

    /// <summary>
    /// Only retypes the body text; the title, layout and panel stay as PopUIHelp2_1 left them.
    /// </summary>
    public void PopUIHelp2_2()
    {
        StartCoroutine(ShowPoint());


        _typer.StartType(GameController._instance.languageMgr.TextStrings["HELP_2_2"]);
    }

    public void PopUIHelp3_1()
    {
        StartCoroutine(ShowPoint());

        _titleText.transform.parent = transform.Find("H3");
        _introText.transform.parent = transform.Find("H3");
        _pointTrans.transform.parent = transform.Find("H3");


        _titleText.transform.localPosition = new Vector3(0.0f, 195.0f, -1.0f) * GameController._instance.gameResolution;
        _introText.transform.localPosition = new Vector3(-110.0f, -20.0f, -1.0f) * GameController._instance.gameResolution;
        _pointTrans.localPosition = new Vector3(-122, -12, -1.0f) * GameController._instance.gameResolution + Vector3.up * _introText.transform.localPosition.y; ;

        panelMgr.BringIn("H3");

        _titleText.Text = GameController._instance.languageMgr.TextStrings["HELP_3"];

        _typer.StartType(GameController._instance.languageMgr.TextStrings["HELP_3_1"]);

    }

    public void PopUIHelp4_1()
    {

        StartCoroutine(ShowPoint());

        _titleText.transform.parent = transform.Find("H4");
        _introText.transform.parent = transform.Find("H4");
        _pointTrans.transform.parent = transform.Find("H4");
        

        transform.Find("H4/Sprite1").GetComponent<PackedSprite>().DoAnim(0);

        _titleText.transform.localPosition = new Vector3(0.0f, 195.0f, -1.0f) * GameController._instance.gameResolution;
        _introText.transform.localPosition = new Vector3(-110.0f, -20.0f, -1.0f) * GameController._instance.gameResolution;
        _pointTrans.localPosition = new Vector3(-122, -12, -1.0f) * GameController._instance.gameResolution + Vector3.up * _introText.transform.localPosition.y; ;

        panelMgr.BringIn("H4");

        _titleText.Text = GameController._instance.languageMgr.TextStrings["HELP_4"];

        // The two strings are joined so that step 4_1 types them as a single text.
        _typer.StartType(GameController._instance.languageMgr.TextStrings["HELP_4_1"] + GameController._instance.languageMgr.TextStrings["HELP_4_1_2"]);

    }

    public void PopUIHelp4_2()
    {
        StartCoroutine(ShowPoint());

        transform.Find("H4/Sprite1").GetComponent<PackedSprite>().DoAnim(1);

        _typer.StartType(GameController._instance.languageMgr.TextStrings["HELP_4_2"]);

    }

    public void PopUIHelp4_3()
    {
        StartCoroutine(ShowPoint());

        transform.Find("H4/Sprite1").GetComponent<PackedSprite>().DoAnim(2);

        _typer.StartType(GameController._instance.languageMgr.TextStrings["HELP_4_3"]);

    }

    public void PopUIHelp5_1()
    {
        StartCoroutine(ShowPoint());

        _titleText.transform.parent = transform.Find("H5");
        _introText.transform.parent = transform.Find("H5");
        _pointTrans.transform.parent = transform.Find("H5");
        
        _titleText.transform.localPosition = new Vector3(0.0f, 195.0f, -1.0f) * GameController._instance.gameResolution;
        // Here the intro sits at +20 rather than -20 (scaled), so the pointer derived from it
        // lands at y 8 when gameResolution is 1.
        _introText.transform.localPosition = new Vector3(-110.0f, 20.0f, -1.0f) * GameController._instance.gameResolution;
        _pointTrans.localPosition = new Vector3(-122, -12, -1.0f) * GameController._instance.gameResolution + Vector3.up * _introText.transform.localPosition.y;

       // The sprite animation follows the language: English uses index 0, and any other language
       // uses its LanguageType value as the index.
       int animIndex;
       if (GameController._instance.languageMgr.GetLanguage() == LanguageType.en)
       {
            animIndex = 0;
       }
       else
       {
            animIndex = (int)GameController._instance.languageMgr.GetLanguage();
       }
       

        transform.Find("H5/Sprite1").GetComponent<PackedSprite>().DoAnim(animIndex);

        panelMgr.BringIn("H5");

        _titleText.Text = GameController._instance.languageMgr.TextStrings["HELP_5"];

        _typer.StartType(GameController._instance.languageMgr.TextStrings["HELP_5_1"]);
    }


    public void PopUIHelp6_2()
    {
        StartCoroutine(ShowPoint());

        _titleText.transform.parent = transform.Find("H6");
        _introText.transform.parent = transform.Find("H6");
        _pointTrans.transform.parent = transform.Find("H6");

        PackedSprite SPRITE1 = transform.Find("H6/Sprite1").GetComponent<PackedSprite>();

        // On Kindle the H6 sprite is shrunk to 80 percent and raised 10 units, and the intro sits
        // at -30 instead of -60 (both scaled).
        if (GameController._instance.deviceGen == GameController.DeviceGen._kindle)
        {
            SPRITE1.SetSize(SPRITE1.width * 0.8f, SPRITE1.height * 0.8f);
            SPRITE1.transform.Translate(Vector3.up * 10.0f);
            _introText.transform.localPosition = new Vector3(-110.0f, -30.0f, -1.0f) * GameController._instance.gameResolution;
        }
        else
        {
            _introText.transform.localPosition = new Vector3(-110.0f, -60.0f, -1.0f) * GameController._instance.gameResolution;
        }

        _titleText.transform.localPosition = new Vector3(0.0f, 195.0f, -1.0f) * GameController._instance.gameResolution;
        _pointTrans.localPosition = new Vector3(-122, -12, -1.0f) * GameController._instance.gameResolution + Vector3.up * _introText.transform.localPosition.y;

        panelMgr.BringIn("H6");

        _titleText.Text = GameController._instance.languageMgr.TextStrings["HELP_6"];


        _typer.StartType(GameController._instance.languageMgr.TextStrings["HELP_6_2"]);

        SPRITE1.DoAnim(0);

        // Basecamps, hidden in Awake, is shown for this step, but its child 1/GoBtn is kept
        // inactive.
        basecampObj.SetActiveRecursively(true);

        basecampObj.transform.Find("1/GoBtn").gameObject.SetActiveRecursively(false);

    }

    public void PopUIHelp6_3()
    {
        StartCoroutine(ShowPoint());

        _typer.StartType(GameController._instance.languageMgr.TextStrings["HELP_6_3"]);

        transform.Find("H6/Sprite1").GetComponent<PackedSprite>().DoAnim(1);


    }

    /// <summary>
    /// The closing text reuses panel H5. Its animated sprite is destroyed and the intro is moved up
    /// to y 80 (scaled) before H5 is brought in with the HELP_9 texts.
    /// </summary>
    public void PopUIEnd()
    {
        StartCoroutine(ShowPoint());

        _titleText.transform.parent = transform.Find("H5");
        _introText.transform.parent = transform.Find("H5");
        _pointTrans.transform.parent = transform.Find("H5");

        _titleText.transform.localPosition = new Vector3(0.0f, 195.0f, -1.0f) * GameController._instance.gameResolution;
        _introText.transform.localPosition = new Vector3(-110.0f, 80.0f, -1.0f) * GameController._instance.gameResolution;
        _pointTrans.localPosition = new Vector3(-122, -12, -1.0f) * GameController._instance.gameResolution + Vector3.up * _introText.transform.localPosition.y;

        UnityEngine.Object.Destroy(transform.Find("H5/Sprite1").gameObject);

        panelMgr.BringIn("H5");

        _titleText.Text = GameController._instance.languageMgr.TextStrings["HELP_9"];

        _typer.StartType(GameController._instance.languageMgr.TextStrings["HELP_9_1"]);

    }


    /// <summary>
    /// Started by every step: the pointer is hidden, then shown again after one second of scaled
    /// game time.
    /// </summary>
    IEnumerator ShowPoint()
    {
        _pointTrans.gameObject.SetActiveRecursively(false);

        yield return new WaitForSeconds(1.0f);

        _pointTrans.gameObject.SetActiveRecursively(true);
    }

    SpriteText _introText;
    TypeEffect _typer;

    SpriteText _titleText;

    Transform _pointTrans;

    /// <summary>
    /// Found and hidden in Awake; only PopUIHelp6_2 reactivates it.
    /// </summary>
    GameObject basecampObj;
    
}
