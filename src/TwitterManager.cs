/*
 * Posts a message to Twitter through the Android plug-in and reports the outcome in native alerts.
 * PostTwitter stores the message; before initialisation it only starts Init and returns, and
 * OnInit then opens the login dialog, whose success handler posts the stored message. Once
 * initialised, a call posts directly when logged in, or opens the login dialog first. Result
 * handlers share msg_receive_time to drop any result arriving within two seconds of the previous
 * one, then hide the loading dialog.
 */
using UnityEngine;

/// <summary>
/// Lazy singleton. Instance calls Init on every access; Init returns early once it has made the
/// plug-in's manager object or OnInit has set ifInit, so each plug-in event is handled once.
/// </summary>
public class TwitterManager {


    /// <summary>
    /// Seconds between handled results; e.g. a result at 10.0 is shown, one at 11.5 is ignored, one
    /// at 12.0 is shown.
    /// </summary>
    private const int msg_interval = 2;

    private GameObject twitter_mgr_obj;
    private static TwitterManager _instance;

    public static TwitterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TwitterManager();
            }
            _instance.Init();
            return _instance;
            
        }
    }

    private string msgToPost;

    private float msg_receive_time;

    private bool ifInit;

    private void Init()
    {
        Debug.Log("Do Init");
        // Returns early once OnInit has run or the manager object exists, so the handlers below
        // are subscribed on the first call only.
        if (ifInit || twitter_mgr_obj != null)
        {
            return;
        }
        TwitterAndroid.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");
        TwitterAndroidManager.twitterInitializedEvent += OnInit;
        // A successful login calls DoPost directly, so the message stored by PostTwitter goes out
        // without a second call.
        TwitterAndroidManager.loginDidSucceedEvent += (username) => { Debug.Log("Twitter Login Success"); DoPost(); };
        TwitterAndroidManager.loginDidFailEvent += (error) => { OnLoginFailed(error); };
        TwitterAndroidManager.requestSucceededEvent += OnPostSuccess;
        TwitterAndroidManager.requestFailedEvent += OnPostFailed;

        if (twitter_mgr_obj == null)
        {
            twitter_mgr_obj = GameController._instance.InitTwitterObj();
        }
    }

    private void OnDestroy()
    {
        TwitterAndroidManager.twitterInitializedEvent -= OnInit;
        TwitterAndroidManager.requestSucceededEvent -= OnPostSuccess;
        TwitterAndroidManager.requestFailedEvent -= OnPostFailed;
    }

    public void PostTwitter(string msg)
    {
        msgToPost = msg;
        // The message is kept, so the first post is sent after OnInit's login dialog succeeds
        // rather than on this call.
        if (!ifInit)
        {
            Init();
            return;
        }

        Debug.Log("Do Login");

        if (!IsLoggedIn())
        {
            PopOLogin();
        }
        else
        {
            DoPost();
        }
    }

    public bool IsLoggedIn()
    {
        return TwitterAndroid.isLoggedIn();
    }

    private void PopXLogin()
    {
        EtceteraAndroid.showAlertPromptWithTwoFields("Share @Twitter", string.Empty, "Username:", "Password:", "Text1", "Text2", "Submit", "Cancel");
        EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent += (username, password) => { Debug.Log(username); LoginTwitter(username, password); };
    }

    private void PopOLogin()
    {
        Debug.Log("Do Login");
        TwitterAndroid.showLoginDialog();
    }

    private void LoginTwitter(string username, string password)
    {
    }

    private void OnInit()
    {
        ifInit = true;
        TwitterAndroid.showLoginDialog();
    }

    private void DoPost()
    {
        // Null or empty messages get the default text. Every message passes through string.Format,
        // so a {0} in it is replaced by the download link.
        if (msgToPost == null || msgToPost.Length == 0)
        {
            msgToPost = "Come play BlackOps with me! Download it here for free {0}";
        }
        TwitterAndroid.postUpdate(string.Format(msgToPost, "http://download.example/game"));

        // The progress dialog stays up until one of the result handlers hides it.
        ShowLoading(true);
    }

    private void OnLoginFailed(string error)
    {
        // Within msg_interval seconds of the last handled result this returns early, leaving the
        // alert unshown and the progress dialog as it is.
        if(Time.time - msg_receive_time < msg_interval)
        {
            return;
        }
        msg_receive_time = Time.time;
        Debug.Log("Login Failed");
        EtceteraAndroid.showAlert("Failed", "Your Tweet hasn't been sent!", "OK");
        ShowLoading(false);
    }

    private void OnPostSuccess(object response)
    {
        if (Time.time - msg_receive_time < msg_interval)
        {
            return;
        }
        msg_receive_time = Time.time;
        Debug.Log("Post Success");
        EtceteraAndroid.showAlert("Success", "Your Tweet has been sent!", "OK");
        ShowLoading(false);
    }

    private void OnPostFailed(string error)
    {
        if (Time.time - msg_receive_time < msg_interval)
        {
            return;
        }
        msg_receive_time = Time.time;
        Debug.Log("Post Failed");
        EtceteraAndroid.showAlert("Failed", "Post Share Failed!", "OK");
        ShowLoading(false);
    }

    private void ShowLoading(bool ifShow)
    {
        if (ifShow)
        {
            EtceteraAndroid.showProgressDialog("Loading", "Please Wait...");
        }
        else
        {
            EtceteraAndroid.hideProgressDialog();
        }
    }
}
