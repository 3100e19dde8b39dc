/*
 * Keeps one controller alive across scenes. At start it sets the device resolution, the language
 * and the font assets. It also runs the banner and interstitial ad flow, sends scene changes
 * through a loading scene, and decides when a battle ends. Awake keeps the first instance in
 * _instance and must run language detection before resolution, because the font paths are built
 * from the chosen language. A stored ad-click time in PlayerPrefs gates the banner: a click grants
 * gold and records the time, and for one day after that PopBanner destroys the banner instead of
 * showing it. To change scenes, a caller sets scene_to_load and loads "Loading", which reads the
 * value back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// GameController always persists across scenes
/// </summary>
public class GameController : MonoBehaviour, IGameController
{

    // constants
    public const byte END_WAIT_TIME = 15;

    // public vars
    // static reference to instance
    public static GameController _instance;

    public enum DeviceGen
    {
        _1x,
        _2x,
        _hd,
        _kindle
    }

    public struct GameResolution
    {
        public const float _1X = .5f;
        public const float _2X = 1;
    }

    /// <summary>
    /// Set to 1 by GetDeviceResolution. Loading multiplies text width and screen positions by this
    /// value on _1x devices.
    /// </summary>
    public float gameResolution;
    /// <summary>
    /// Stays 1 on the wide branch. On the narrower branch it is the screen aspect times 2/3, so
    /// 960x640 gives 1.5*2/3 = 1.0 and 800x600 gives about 0.889.
    /// </summary>
    public float bgResolutionRatio=1;
    /// <summary>
    /// GetDeviceResolution sets this to "_2x". It becomes a folder segment in font and atlas
    /// resource paths, such as "Font/_2x/&lt;language&gt;/Inail/font".
    /// </summary>
    public string resolutionAppend; // append to the _IPAD(_HD) textures
    public DeviceGen deviceGen; // device iOS generations
    public LanguageManager languageMgr;

    public enum BattleMode
    {
        Train,
        Champion,
        Online,
        Zombie,
        Special,
        None
    }

    public BattleMode battleMode;

    /// <summary>
    /// Set when RefreshEndTimer starts. It is cleared only when the battle continues, and stays
    /// true after a win or loss.
    /// </summary>
    public bool ifInEndTimer = false;
    /// <summary>
    /// Created once by GetMask and reused after that. ReleaseMask only hides it.
    /// </summary>
    UIButton maskObj;

    //Font
    public Material fontInailMat;
    public Material fontUsafMat;
    public TextAsset textAssetInail;
    public TextAsset textAssetUsaf;

    public Material fontInailMat_small;
    public Material fontUsafMat_small;
    public TextAsset textAssetInail_small;
    public TextAsset textAssetUsaf_small;

    /// <summary>
    /// Set when the banner reports a loaded ad and cleared by DestroyBanner. It decides whether
    /// PopBanner re-shows the existing banner or creates a new one.
    /// </summary>
    public bool isAdCached;
    /// <summary>
    /// Read by Loading.Awake whenever the controller already exists, so set it before loading the
    /// "Loading" scene.
    /// </summary>
    public string scene_to_load;

    public delegate void MaskTapHandler();
    /// <summary>
    /// Raised by OnTapMask. ReleaseMask drops every subscriber at once.
    /// </summary>
    public event MaskTapHandler MaskTap;

    /// <summary>
    /// The receipt-validation coroutine raises one of these three events, and each only when it has
    /// subscribers.
    /// </summary>
    public static event System.Action<string> ValidateSuccess;
    public static event System.Action ValidateFailed;
    public static event System.Action ValidateResponseError;


    #region Initialize

    void Awake()
    {
        Debug.Log("GameController Init");
        // A second controller, such as one arriving with a reloaded scene, must not replace the
        // instance that already persists.
        if (_instance != null && this != _instance)
        {
            // Destroy(this) removes only this component, so the duplicate's GameObject stays in
            // the scene.
            Destroy(this);
            return;
        }
        else
        {
            _instance = this;
        }

        DontDestroyOnLoad(this);

        //set the game frame rate
        Application.targetFrameRate = 50;
        gameObject.name = "GameController";
        // The mode starts at None and is set again by GotoMainScene. Restart reads it to choose
        // the scene.
        _instance.battleMode = BattleMode.None;

        Debug.Log(Application.systemLanguage);

        //initialize helper classes
        GetDeviceLanguage();
        // Must come after GetDeviceLanguage, which creates languageMgr; the font paths here call
        // languageMgr.GetLanguage().
        GetDeviceResolution();
        GenerateGameID();

        FlurryAgent.Instance.onStartSession("YOUR_FLURRY_API_KEY");

        AdMobAndroid.init("YOUR_ADMOB_PUBLISHER_ID");
        // Both handlers update the banner state: a loaded ad marks it cached, and a click records
        // the click time and grants gold.
        AdMobAndroidManager.receivedAdEvent += onAdLoadSuccess;
        AdMobAndroidManager.leavingApplicationEvent += onAdClicked;

        ChartBoostAndroid.init("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE");
        // Requests an interstitial early so that a later PopIntersisial can find one already
        // cached.
        ChartBoostAndroid.cacheInterstitial(null);

    }

    void OnApplicationPause(bool ifPause)
    {
        // Ends the analytics session while the app is paused and starts a new one on resume.
        if (ifPause)
        {
            FlurryAgent.Instance.onEndSession();
        }
        else
        {
            FlurryAgent.Instance.onStartSession("YOUR_FLURRY_API_KEY");
        }
    }

    void OnApplicationQuit()
    {
        FlurryAgent.Instance.onEndSession();
    }

    public IEnumerator PopIntersisial()
    {
        // Shows the ad only if one is cached, after a 2 second delay. Otherwise it only requests
        // one, so a later call may show it.
        if (ChartBoostAndroid.hasCachedInterstitial(null))
        {
            Debug.Log("Cached the Ad");
            yield return new WaitForSeconds(2.0f);
            ChartBoostAndroid.showInterstitial(null);
        }
        else
        {
            Debug.Log("Ad Not cached");
            ChartBoostAndroid.cacheInterstitial(null);
        }
    }

    public void PopBanner(float leftMargin, float topMargin)
    {
        // With no network the banner is neither created nor shown.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        Debug.Log("Pop Banner");

        string key = "EMIT_DA";
        if (PlayerPrefs.HasKey(key))
        {
            DateTime curTime = DateTime.Now;
            DateTime recordedTime = System.DateTime.Parse(PlayerPrefs.GetString(key));
            // For example, a click stored at 10:00 on one day keeps the banner destroyed until
            // 10:00 the next day.
            if (DateTime.Compare(curTime, recordedTime.AddDays(1.0)) < 0)
            {
                Debug.Log("NowTime:" + curTime.ToString() + "<" + recordedTime.AddDays(1.0).ToString() + ", So Hide Ad.");
                DestroyBanner();
                return;
            }
        }

        if (this.isAdCached)
        {
            Debug.Log("Ad Cached, now Just Show them");
            // HideBanner(false) shows the banner again.
            HideBanner(false);
        }
        else
        {
            Debug.Log("Ad Not Cached, Create new one");
            // The banner is created at the given margins. onAdLoadSuccess sets isAdCached and
            // shows it once loaded.
            AdMobAndroid.createBanner(AdMobAndroidAd.phone320x50, leftMargin, topMargin);
        }
    }

    public void DestroyBanner()
    {
        AdMobAndroid.destroyBanner();
        this.isAdCached = false;
    }

    public void HideBanner(bool ifShouldHide)
    {
        // Cancels a pending HideBannerInTime so that a delayed hide does not override this call.
        this.StopCoroutine("HideBannerInTime");
        AdMobAndroid.hideBanner(ifShouldHide);
    }

    /// <summary>
    /// Meant to be started as a coroutine. It waits delayTime seconds and then hides the banner.
    /// </summary>
    public System.Collections.IEnumerator HideBannerInTime(int delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        HideBanner(true);
    }

    /// <summary>
    /// Uses the same one-day window as PopBanner. It returns true for 24 hours after the last
    /// click, not for the rest of a calendar day.
    /// </summary>
    public bool ifHasClickAdToday()
    {
        string key = "EMIT_DA";
        if (PlayerPrefs.HasKey(key))
        {
            DateTime curTime = DateTime.Now;
            DateTime recordedTime = System.DateTime.Parse(PlayerPrefs.GetString(key));
            if (DateTime.Compare(curTime, recordedTime.AddDays(1.0)) < 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true only while no click time has ever been stored.
    /// </summary>
    public bool ifFirstClickAD()
    {
        string key = "EMIT_DA";
        if (PlayerPrefs.HasKey(key))
        {
            return false;
        }
        else
        {
            return true;
        }
    }


    private void onAdLoadSuccess()
    {
        Debug.Log("Ad Load Success, Ad Cached");
        this.isAdCached = true;
        HideBanner(false);
    }

    private void onAdClicked()
    {
        string key = "EMIT_DA";
        if (PlayerPrefs.HasKey(key))
        {
            // A repeat click pays 10000 gold and the first click pays 5000, because the key only
            // exists after an earlier click.
            Player._instance.AddGold(10000);
        }
        else
        {
            Player._instance.AddGold(5000);
        }

        DateTime curTime = DateTime.Now;
        // The time is stored as a culture-formatted string and parsed back with DateTime.Parse
        // elsewhere in this class.
        PlayerPrefs.SetString(key, curTime.ToString());
        // Destroying the banner also clears isAdCached, so the next PopBanner after the one-day
        // window creates a fresh banner.
        GameController._instance.DestroyBanner();
    }

    public GameObject InitTwitterObj()
    {
        return Instantiate(Resources.Load("Prefab/PlugIn/Android/TwitterAndroidManager")) as GameObject;
    }

    public GameObject InitFacebookObj()
    {
        return Instantiate(Resources.Load("Prefab/PlugIn/FacebookManager")) as GameObject;
    }

    void OnDestroy()
    {
        // A duplicate destroyed in Awake leaves the kept controller's instance and fonts alone.
        if (_instance != this)
        {
            return;
        }
        // Clears the font textures that GetDeviceResolution loaded into the shared materials.
        fontInailMat.mainTexture = null;
        fontUsafMat.mainTexture = null;
        _instance = null;
    }

    private void InitGameContraints()
    {
        BaseData.LAYER_VALUE_A = LayerMask.NameToLayer("A");
        BaseData.LAYER_VALUE_B = LayerMask.NameToLayer("B");
        BaseData.LAYER_VALUE_TERRAIN = LayerMask.NameToLayer("Terrain");
        BaseData.LAYER_VALUE_MISSILE = LayerMask.NameToLayer("Missile");

        // Each scan mask is a single bit at the layer index; for example, layer 8 gives 1 << 8 =
        // 256.
        BaseData.SCAN_LAYER_A = 1 << LayerMask.NameToLayer("A");
        BaseData.SCAN_LAYER_B = 1 << LayerMask.NameToLayer("B");
        BaseData.SCAN_LAYER_TERRAIN = 1 << LayerMask.NameToLayer("Terrain");
    }


    public void GetDeviceResolution()
    {
        Debug.Log(Screen.currentResolution.width + " " + Screen.currentResolution.height);
        Debug.Log(Screen.width + " " + Screen.height);
        resolutionAppend = "_2x";

        // For example, 1024x600 gives about 1.71, which reaches the 1.6 threshold, while 960x640
        // gives 1.5 and takes the mobile branch.
        float screenHDRation = (float)Screen.width / Screen.height;
        if (screenHDRation >= 1.6f)
        {
            Debug.Log("Android Device is Kindle");
            deviceGen = DeviceGen._kindle;
            Screen.SetResolution(1024, 600, true);
        }
        else
        {
            Debug.Log("Android Device is Mobile");
            deviceGen = DeviceGen._2x;
            Screen.SetResolution(960, 640, true);
            bgResolutionRatio = ((float)Screen.width / Screen.height) * 2f / 3f;
        }
        gameResolution = 1;

        Debug.Log("Device: " + deviceGen + " resolutionAppend:" + resolutionAppend + " gameResolution:" + gameResolution);

        // Each font path combines resolutionAppend, the language and the font name, so both must
        // be set before this point.
        fontInailMat.mainTexture = Resources.Load("Font/" + resolutionAppend
                                                    + "/" + languageMgr.GetLanguage() + "/Inail/font") as Texture;

        fontUsafMat.mainTexture = Resources.Load("Font/" + resolutionAppend
                                                    + "/" + languageMgr.GetLanguage() + "/Usaf/font") as Texture;
        Debug.Log("Font/" + resolutionAppend + "/" + languageMgr.GetLanguage() + "/Usaf/font");

        textAssetInail = Resources.Load("Font/" + resolutionAppend
                                                    + "/" + languageMgr.GetLanguage() + "/Inail/text_Inail") as TextAsset;

        textAssetUsaf = Resources.Load("Font/" + resolutionAppend
                                                    + "/" + languageMgr.GetLanguage() + "/Usaf/text_Usaf") as TextAsset;

        // The small font materials and texts are loaded only on this device generation and stay
        // unset otherwise.
        if (iPhoneSettings.generation == iPhoneGeneration.iPhone3GS)
        {
            fontInailMat_small.mainTexture = Resources.Load("Font/_small/" + languageMgr.GetLanguage() + "/Inail/font") as Texture;
            fontUsafMat_small.mainTexture = Resources.Load("Font/_small/" + languageMgr.GetLanguage() + "/Usaf/font") as Texture;
            textAssetInail_small = Resources.Load("Font/_small/" + languageMgr.GetLanguage() + "/Inail/text_Inail") as TextAsset;
            textAssetUsaf_small = Resources.Load("Font/_small/" + languageMgr.GetLanguage() + "/Usaf/text_Usaf") as TextAsset;
        }

        Debug.Log("Device: " + deviceGen + " resolutionAppend:" + resolutionAppend + " gameResolution:" + gameResolution
            + " // " + fontInailMat.mainTexture + " // " + textAssetInail.name);
    }

    /// <summary>
    /// Grab the systemLanguage of the device; set to game language
    /// </summary>
    public void GetDeviceLanguage()
    {
        // Each call replaces languageMgr with a new manager.
        languageMgr = new LanguageManager();
        if (Application.systemLanguage == SystemLanguage.Chinese)
        {
            languageMgr.SetNewLanguage(LanguageType.zh_Hans);
        }
        else if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            languageMgr.SetNewLanguage(LanguageType.zh_Hant);
        }
        else
        {
            languageMgr.SetNewLanguage(LanguageType.en);
        }

        // This device check runs last and forces English whatever the system language.
        if (iPhoneSettings.generation == iPhoneGeneration.iPhone3GS)
        {
            languageMgr.SetNewLanguage(LanguageType.en);
        }
    }


    public void GenerateGameID()
    {
    }

    /// <summary>
    /// Goto main logo screen
    /// </summary>
    public void GotoMainScene()
    {
        // Loading.Awake reads scene_to_load after the "Loading" scene opens.
        scene_to_load = "Main";
        _instance.battleMode = BattleMode.None;
        Application.LoadLevel("Loading");
    }

    /// <summary>
    /// restarts by loading from the game controller
    /// </summary>
    public void Restart()
    {
        // In Train mode scene_to_load is left unchanged, so Loading reloads the last target scene.
        if (_instance.battleMode == BattleMode.Train)
        {
            Application.LoadLevel("Loading");
        }
        else
        {
            scene_to_load = "Main";
            Application.LoadLevel("Loading");
        }
    }

    public void GC()
    {
        // Collects managed garbage and waits for finalizers before unloading assets that are no
        // longer referenced.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// get the mask system to use for pausing
    /// </summary>
    public GameObject GetMask()
    {
        if (maskObj == null)
        {
            maskObj = (Instantiate(Resources.Load("Prefab/GUI/Mask")) as GameObject).GetComponent<UIButton>();
            // The _hd generation gets a fixed 1024x768 size. All others get twice the screen size.
            if (_instance.deviceGen == DeviceGen._hd)
                maskObj.GetComponent<UIButton>().SetSize(1024, 768);
            else
                maskObj.GetComponent<UIButton>().SetSize(Screen.width * 2, Screen.height * 2);
        }
        // Every call unhides the mask, including on reuse.
        maskObj.Hide(false);
        return maskObj.gameObject;
    }

    public void OnTapMask()
    {
        if (MaskTap != null)
        {
            Debug.Log("Mask Tap!");
            MaskTap();
        }
    }

    /// <summary>
    /// release the mask
    /// </summary>
    public void ReleaseMask()
    {
        // Clears all tap subscribers so that a handler from one pause does not fire during the
        // next.
        MaskTap = null;
        maskObj.Hide(true);
        // Parenting the mask under the persistent controller keeps it alive when scenes change.
        maskObj.transform.parent = transform;
    }

    /// <summary>
    /// start the end timer
    /// </summary>
    public void StartEndTimer(int dir)
    {
        ifInEndTimer = true;
        StartCoroutine(RefreshEndTimer(dir));
    }

    /// <summary>
    /// indicates that the game is almost over
    /// </summary>
    public IEnumerator RefreshEndTimer(int dir)
    {
        ifInEndTimer = true;
        float takenTime = Time.time;
        bool ifEndGame = true;

        // The loop runs for up to END_WAIT_TIME (15) seconds from the start, checking the camps
        // after each 3 second wait.
        while (Time.time < takenTime + END_WAIT_TIME)
        {
            int curCampCnt = BastionMaker.GetCampCnt(dir);
            // The battle continues as soon as one check finds the camp count below the total.
            if (curCampCnt == BasecampDataHelper.totalCnt)
            {
                yield return new WaitForSeconds(3.0f);

                if (dir == DIRECTION.RIGHT)
                {
                    // The remaining time is shown rounded. Started at 100, the first message comes
                    // at about 103 and shows 12.
                    MessageManager._instance.Message(
                        string.Format(_instance.languageMgr.TextStrings["WIN_IN_TIME"],
                        Mathf.RoundToInt(END_WAIT_TIME - Time.time + takenTime)), MessageManager.greenColor);
                }
                else
                {
                    MessageManager._instance.Message(
                        string.Format(_instance.languageMgr.TextStrings["LOSE_IN_TIME"],
                        Mathf.RoundToInt(END_WAIT_TIME - Time.time + takenTime)), MessageManager.redColor);
                }

                Debug.Log("Defende " + (END_WAIT_TIME - Time.time + takenTime));
            }
            else
            {
                ifEndGame = false;
                break;
            }
        }

        // Reached with ifEndGame true only if every check until time ran out found all camps held.
        if (ifEndGame)
        {
            if (dir == DIRECTION.RIGHT)
            {
                MessageManager._instance.Message(_instance.languageMgr.TextStrings["YOU_WIN"], MessageManager.greenColor);
                Debug.Log("GameSuccess");
                GameSuccess();
            }
            else
            {
                MessageManager._instance.Message(_instance.languageMgr.TextStrings["YOU_LOSE"], MessageManager.redColor);
                Debug.Log("GameFailed");
                GameFailed();
            }

        }
        else
        {
            ifEndGame = false;
            ifInEndTimer = false;
            Debug.Log("GameContinue");
        }
    }

    void GameSuccess()
    {
        // On a win, every E1, E2 and E3 under TeamA plays its cheer animation.
        foreach (E1 soldier in TeamA._instance.transform.GetComponentsInChildren<E1>())
        {
            soldier.DoCheerAnim();
        }

        foreach (E2 soldier in TeamA._instance.transform.GetComponentsInChildren<E2>())
        {
            soldier.DoCheerAnim();
        }

        foreach (E3 soldier in TeamA._instance.transform.GetComponentsInChildren<E3>())
        {
            soldier.DoCheerAnim();
        }

        TeamB._instance.OnEnd();
        // The result screen is scheduled 5 seconds later.
        UIMgr._instance.EndInTime(true, 5.0f);
    }

    void GameFailed()
    {
        foreach (E1 enemy in TeamB._instance.transform.GetComponentsInChildren<E1>())
        {
            enemy.DoCheerAnim();
        }

        foreach (E2 enemy in TeamB._instance.transform.GetComponentsInChildren<E2>())
        {
            enemy.DoCheerAnim();
        }

        foreach (E3 enemy in TeamB._instance.transform.GetComponentsInChildren<E3>())
        {
            enemy.DoCheerAnim();
        }

        TeamB._instance.OnEnd();
        UIMgr._instance.EndInTime(false, 5.0f);
    }

    public IEnumerator ValidateDravinixReceipt(string base64EncodedTransactionReceipt, bool isTest)
    {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
            yield return null;

        // Create a form object for sending the receipt data to the server
        WWWForm form = new WWWForm();
        // Posts the base64 receipt together with the sandbox flag, written as "True" or "False".
        form.AddField("receipt", base64EncodedTransactionReceipt);
        form.AddField("sandbox", isTest.ToString());

        // Create a download object PRODUCTION

        WWW www = new WWW("https://service.receipts.example/Validator.php", form);

        yield return www;
        Debug.Log("Response:" + www.text);
        // A transport error raises ValidateResponseError, whatever the response body.
        if (www.error != null)
        {
            Debug.LogError(www.error);
            if (ValidateResponseError != null)
            {
                ValidateResponseError();
            }
        }
        else if (www.text == "FALSE" && ValidateFailed != null)
        {
            ValidateFailed();
        }
        else if (www.text.Length > 20 && ValidateSuccess != null)
        {
            // Any body longer than 20 characters other than "FALSE" is passed to ValidateSuccess.
            // Shorter bodies raise no event.
            ValidateSuccess(www.text);
        }

    }


    #endregion
}
