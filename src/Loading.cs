/*
 * Shows a loading screen that loads the target scene additively, stays up for a minimum time, then
 * fades out and destroys itself. On first launch, when no GameController exists, Awake creates it
 * along with the plugin managers and loads "Main". Otherwise it loads
 * GameController.scene_to_load. Audio is muted and input blocked while loading, and both are
 * restored in OnLoadComplete.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Game loading screen class
/// </summary>
public class Loading : MonoBehaviour
{
    public Material loadingMat;
    public PackedSprite sprite_plane;
    private SimpleSprite sprite_mask;
    private SpriteText _text;
    public delegate void LoadCompleteHandler();
    public event LoadCompleteHandler loadComplete;
    public delegate void FadeOnHandler();
    public event FadeOnHandler FadeOn;
    private Color spriteColor;
    private float startTime;
    /// <summary>
    /// This is the minimum number of seconds, measured from Start, before the screen may close.
    /// </summary>
    private float LEAST_LOADING_TIME = 4.0f;

    /// <summary>
    /// start loading a scene
    /// </summary>
    void Awake()
    {
        StopAllCoroutines();
        // Instantiating the controller prefab runs its Awake at once, so GameController._instance
        // is set before it is used below.
        if (GameObject.Find("GameController") == null)
        {
            Instantiate(Resources.Load("Prefab/PlugIn/Android/AdMobAndroidManager"));
            Instantiate(Resources.Load("Prefab/PlugIn/Android/EtceteraAndroidManager"));
            Instantiate(Resources.Load("Prefab/Game/GameController"));

            StartCoroutine(LoadLevel("Main"));
            if (Player._instance.countryId == 0)
            {
                // When countryId is 0 on first launch, the minimum rises to 6 seconds.
                LEAST_LOADING_TIME = 6.0f;
            }
        }
        else
        {
            StartCoroutine(LoadLevel(GameController._instance.scene_to_load));
            GameController._instance.DestroyBanner();
        }
        // OnDestroy clears this texture, so each new loading screen reloads it from the atlas
        // folder for the current resolution.
        if (loadingMat.mainTexture == null)
        {
            loadingMat.mainTexture = Resources.Load("Atlas/" + GameController._instance.resolutionAppend
                + "/" + loadingMat.name) as Texture;
        }
        _text = transform.Find("Text").GetComponent<SpriteText>();

        if (GameController._instance.deviceGen == GameController.DeviceGen._1x)
        {
            // Other device generations keep the camera's existing size.
            camera.orthographicSize = 160;
        }
        else if (GameController._instance.deviceGen == GameController.DeviceGen._2x)
        {
            camera.orthographicSize = 320;
        }

        So.und.StopBGMusic();
        AudioListener.volume = 0;
    }

	// Use this for initialization
    void Start()
    {
        if (GameController._instance.deviceGen == GameController.DeviceGen._1x)
        {
            Util.ResetUI(transform);
            _text.maxWidth *= GameController._instance.gameResolution;

            sprite_plane.SetSize(78f, 67f);
            EZScreenPlacement placement = sprite_plane.GetComponent<EZScreenPlacement>();
            placement.screenPos.x *= GameController._instance.gameResolution;
            placement.screenPos.y *= GameController._instance.gameResolution;
            placement.PositionOnScreen();
        }
        else if (Screen.width == 2048)
        {
            // For a screen 2048 pixels wide, the plane's placement is doubled.
            EZScreenPlacement placement = sprite_plane.GetComponent<EZScreenPlacement>();
            placement.screenPos.x *= 2;
            placement.screenPos.y *= 2;
            placement.PositionOnScreen();
        }

        GameController._instance.languageMgr.ClearAllStrings();
        GameController._instance.languageMgr.ReadJsonFileWithStrings("loadText", GameController._instance.languageMgr.GetLanguage());
        Util.ConfigTextWithFinalSize(_text, FontType.Inail);
        Debug.Log(GameController._instance.languageMgr.TextStrings.Count);
        // Picks a random numeric key. The int Range excludes its upper bound, so with 10 strings
        // it picks "0" to "6".
        _text.Text = GameController._instance.languageMgr.TextStrings[UnityEngine.Random.Range(0, GameController._instance.languageMgr.TextStrings.Count - 3).ToString()];
        spriteColor = Color.white;
        spriteColor.a = -1;
        sprite_plane.SetColor(spriteColor);
        // Fades the plane and text alpha from 0 to 1 over 1.5 seconds through changeAlphaOnStart.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1.0f, "time", 1.5f, "onupdate", "changeAlphaOnStart", "oncomplete", "StartMidAlpha", "oncompletetarget", gameObject));
        startTime = Time.time;
    }

    void OnDestroy()
    {
        loadingMat.mainTexture = null;
    }

    void changeAlphaOnStart(float newValue)
    {
        spriteColor.a = newValue;
        sprite_plane.SetColor(spriteColor);
        _text.SetColor(spriteColor);
    }

    void changeAlphaOnEnd(float newValue)
    {
        spriteColor.a = newValue;
        sprite_plane.SetColor(spriteColor);
        _text.SetColor(spriteColor);
    }

    /// <summary>
    /// Fades out over 0.5 seconds before raising loadComplete, then fades the camera in from black.
    /// </summary>
    IEnumerator OnLoadComplete()
    {
        Debug.Log("Loading complete ");

        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0f, "time", 0.5f, "onupdate", "changeAlphaOnEnd"));

        yield return new WaitForSeconds(0.5f);

        if (loadComplete != null) loadComplete();


        iTween.CameraFadeAdd();
        iTween.CameraFadeFrom(0.5f, 0.5f);

        if (UIManager.Exists())
        {
            UIManager.instance.blockInput = false;
        }
        if (TouchScript._instance != null)
        {
            TouchScript._instance.BlockTouch(false);
        }
        if (FadeOn != null)
        {
            FadeOn();
        }
        AudioListener.volume = 1;
        // Dropping the loading camera's depth to 0 lets the loaded scene's cameras draw over it.
        camera.depth = 0;

        // The fade runs out before its object goes.
        yield return new WaitForSeconds(0.5f);
        iTween.CameraFadeDestroy();
        Destroy(gameObject);
    }

    IEnumerator LoadLevel(string sceneName)
    {
        Debug.Log("Loading Scene " + sceneName);

        // The additive load keeps this screen in place while the new scene arrives.
        AsyncOperation async = Application.LoadLevelAdditiveAsync(sceneName);
        yield return async;

        BaseBody.DOWN_FORCE = BaseBody.DOWN_FORCE_BACK;

        ItemsBtnsControl.SetNeedNewSkill(true);
        if (UIManager.Exists())
        {
            UIManager.instance.blockInput = true;
        }
        if (TouchScript._instance != null)
        {
            TouchScript._instance.BlockTouch(true);
        }
        // Checks in 0.5 second steps, so a load that finishes at 1.2 seconds completes at about
        // 4.2.
        while (Time.time - startTime < LEAST_LOADING_TIME)
        {
            yield return new WaitForSeconds(0.5f);
        }

        StartCoroutine(OnLoadComplete());

        // Frees assets that were only referenced by the previous scene.
        Resources.UnloadUnusedAssets();
    }
}
