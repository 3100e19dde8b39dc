/*
 * Wraps the Android Facebook plugin in a lazily created singleton. The first PostFacebook call
 * only runs Init, which registers the plugin's login and dialog event handlers once, creates the
 * Facebook GameObject through GameController, and starts a login. Once login succeeds, the success
 * handler calls DoPost. The other handlers only write log lines.
 */
using UnityEngine;
public class FacebookMgr
{
	private static FacebookMgr _instance;
	GameObject facebook_obj;
	bool ifInit=false;
	public static FacebookMgr Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new FacebookMgr();
			}
			return _instance;
		}
	}
	
	private void Init()
	{
		if(ifInit)
			return;
		// The flag is set before the handlers are added, so a repeated call cannot register them
		// twice. Registering them before DoLoggin means the handlers are already in place when the
		// login result arrives.
		ifInit = true;
		FacebookAndroid.init ("YOUR_FACEBOOK_APP_ID");
		
		FacebookManager.loginSucceededEvent += ()=>
		{
			DoPost();
		};
		
		FacebookManager.loginFailedEvent += (string a)=>
		{
			DoLoginFailed();
		};
		
		FacebookManager.dialogFailedEvent += (string a)=>
		{
			DoPostFailed();
		};
		
		FacebookManager.dialogCompletedEvent+= ()=>
		{
			DoPostComplete();
		};
			
		FacebookManager.dialogDidNotCompleteEvent += ()=>
		{
			DoPostFailed();
		};
		
		if(facebook_obj == null)
			facebook_obj = GameController._instance.InitFacebookObj();
		
		DoLoggin();
		Debug.Log ("11111");
	}
	
	public void PostFacebook()
	{
		if(!ifInit)
		{
			Init();
			return;
		}
			
		// Without a session, loginSucceededEvent posts once the login is done.
		if(!isLoggedin())
			DoLoggin();
		else
			DoPost();
	}
	
	public bool isLoggedin()
	{
		return FacebookAndroid.isSessionValid();
	}
	
	private void DoLoggin()
	{
		FacebookAndroid.login();
	}
	
	private void DoPost()
	{
		Debug.Log("Post Facebook Message");
		
		string message = "Come play #BlackOps with me!Download it here for free #{0}#";
	}
	
	private void DoLoginFailed()
	{
		Debug.Log("Login Failed");
	}
	
	private void DoPostComplete()
	{
		Debug.Log("Post Complete");
	}
	
	private void DoPostFailed()
	{
		Debug.Log("Post Failed");
	}
}
