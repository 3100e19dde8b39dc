/*
 * Shows a scrolling on-screen message list through a SpriteText. Each Message call appends a
 * coloured entry, redraws the list and starts a coroutine that later fades and removes that entry.
 * The list keeps at most totalMsgCnt entries, drops the oldest first, and draws the newest at the
 * bottom. An optional drop-shadow copy of the display shows the same lines in black. In battle
 * modes a repeating timer posts scripted announcements.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Text plus colour; a class, so the fade changes the stored list entry that is shown.
/// </summary>
public class Message  {
	public string text;
	public Color color; 
}

/// <summary>
/// 飘窗类
/// 
/// 增加带颜色的message方法
/// 
/// 改进效果和显示容量
/// </summary>
public class MessageManager : MonoBehaviour {
	public float fadeDelay = 4.0f;
	public float fadeSpeed = 0.5f;
	
	public bool dropShadow;
	public Vector3 dropShadowOffset = new Vector3(1,-1,2);
	public int totalMsgCnt=5;//最多能显示几条窗口
	
	private byte invokeTimes=0;//限制刷新
	
	public SpriteText messageDisplay;
	private SpriteText dropShadowDisplay;
	
	private List<Message> messages = new List<Message>();
	private string formattedMessages;
	private string formattedShadow;
	
	public static MessageManager _instance;
	
	public static Color redColor=Color.red;
	public static Color greenColor=Color.green;
	public static Color yellowColor=Color.yellow;

	void Awake () {
		// The drop shadow's copy of this object wakes with a copy of this script: it removes
		// that copy, so the copy makes no shadow, timer or instance of its own.
		if(_instance!=null && _instance!=this){
			Destroy(this);
			return;
		}
		if(GameController._instance.deviceGen==GameController.DeviceGen._1x){
			transform.Translate(Vector3.up*15);
			}
		
		// This is set before the shadow copy is instantiated, so the copy's Awake finds this
		// instance and removes its own MessageManager instead of making another shadow.
		_instance = this;
		// The display is always the SpriteText on this same GameObject, whatever was assigned in
		// the inspector.
		messageDisplay = GetComponent<SpriteText>();
		
		if(dropShadow) {
			GameObject temp = (GameObject)Instantiate(messageDisplay.gameObject, messageDisplay.transform.position + dropShadowOffset, messageDisplay.transform.rotation);
			dropShadowDisplay = temp.GetComponent<SpriteText>();
		}
		
		if(GameController._instance.languageMgr.GetLanguage()==LanguageType.ko){
			messageDisplay.SetLineSpacing(0.8f);
		}else if(GameController._instance.languageMgr.GetLanguage()==LanguageType.pt){
			transform.Translate(Vector3.up*5);
		}

		if(GameController._instance.battleMode!=GameController.BattleMode.None)
		{
			// Runs only in battle modes: the first call comes after 5 seconds, then one every 300
			// seconds.
			InvokeRepeating("RefreshTimer",5,300);
		}
		
	}
	
	void OnDestroy () {
		// A destroyed duplicate leaves the live instance's static reference alone.
		if(_instance==this){
			_instance=null;
		}
	}
	
	private void RefreshTimer()
	{
		// The first call only posts GAME_START. Each later call runs the GameController GC first,
		// then posts MORE_REINFORCE, then DOUBLE_TIME, then HOLD_ON from the fourth call on.
		if(invokeTimes!=0)
		{
			GameController._instance.GC();
		}
		if(invokeTimes==0)
		{
			this.Message(GameController._instance.languageMgr.TextStrings["GAME_START"]);
		}else if(invokeTimes==1){
			this.Message(GameController._instance.languageMgr.TextStrings["MORE_REINFORCE"]);
		}else if(invokeTimes==2){
			this.Message(GameController._instance.languageMgr.TextStrings["DOUBLE_TIME"]);
		}else if(invokeTimes==3){
			this.Message(GameController._instance.languageMgr.TextStrings["HOLD_ON"]);
		}else{
			this.Message(GameController._instance.languageMgr.TextStrings["HOLD_ON"]);
		}
		invokeTimes++;

	}
	
	public void Message(string message)
	{
		Message tempMsg=new Message();
		tempMsg.text=message;
		tempMsg.color=Color.white;
		messages.Add(tempMsg);
		UpdateDisplay();
		StartCoroutine(Fademessage(tempMsg));
	}
	public void Message(string message,Color color)
	{
		Message tempMsg=new Message();
		tempMsg.text=message;
		tempMsg.color=color;
		messages.Add(tempMsg);
		UpdateDisplay();
		StartCoroutine(Fademessage(tempMsg));
	}
	/// <summary>
	/// Waits fadeDelay seconds, fades over fadeSpeed seconds, then removes this message, unless a
	/// newer one has already pushed it out.
	/// </summary>
	private IEnumerator Fademessage(Message thisMessage)
	{
		yield return new WaitForSeconds(fadeDelay);
		
		float fadeTimer = 0;
		while(fadeTimer<fadeSpeed)
		{
			// Alpha falls linearly from 1 to 0; with fadeSpeed 0.5 and 0.25 s elapsed it is 0.5.
			thisMessage.color.a = Mathf.Lerp(0f,1f,(fadeSpeed-fadeTimer)/fadeSpeed);
		   	fadeTimer += Time.deltaTime;
		   	UpdateDisplay();
		   	yield return null;
		}
		
		DeleteMessage(thisMessage);
	}
	
	private void DeleteMessage(Message thisMessage)
	{
		// Remove returns false when UpdateDisplay has already trimmed this entry, and then nothing
		// is redrawn.
		if(messages.Remove(thisMessage))
		{
			UpdateDisplay();
		}
	}
	
	private void UpdateDisplay()
	{
		formattedMessages = string.Empty;
		formattedShadow = string.Empty;
		// Trims the oldest entries until at most totalMsgCnt remain, then writes exactly
		// totalMsgCnt lines: blank ones first, newest message last. Example: a limit of 5 with 2
		// messages gives three blank lines, then messages[0], then messages[1]. Each line puts the
		// colour's string form before the text.
		int cnt=messages.Count;
		//最多显示几条信息
		for(;cnt>totalMsgCnt;cnt--){
			messages.RemoveAt(0);
		}
		for(int i=totalMsgCnt-1;i>=0;i--)
		{
			if(i>=cnt) {
				formattedMessages+="\n";
			}else {
				formattedMessages+=messages[cnt-i-1].color +messages[cnt-i-1].text+ "\n";
			}
		}
		messageDisplay.Text =formattedMessages;
		
		if (dropShadow) {
			for(int i=totalMsgCnt-1;i>=0;i--)
			{
				if(i>=cnt) {
					formattedShadow+="\n";
				}else {
					// Shadow lines are black but keep the message's alpha, so they fade together.
					Color shadowColor=new Color(0,0,0,messages[cnt-i-1].color.a);
					formattedShadow+=shadowColor +messages[cnt-i-1].text+"\n";
				}
				dropShadowDisplay.Text =formattedShadow;
			}
			
		}
	}
	
}
