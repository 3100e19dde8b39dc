/*
 * Shows one of three purchasable packs, runs an Android in-app purchase for it and grants the
 * pack's contents once the receipt is validated. Init fills in the price, texts and fonts,
 * attaches the shared mask and scales the panel in. DoBuy starts the purchase, and the billing
 * success event passes the receipt to ValidateReceipt. Only the later ValidateSuccess event leads
 * through ReceiptValidationSuccessful to the AddIAP method that matches iap_id, while any billing
 * or validation failure goes to PurchaseFailed. ClosePanel releases the mask, turns touch back on
 * for the battle panel and destroys this object; it runs on a mask tap or after a granted
 * purchase.
 */
using UnityEngine;
using System.Collections;

public class PackUI : MonoBehaviour
{
	SpriteText label_cost;
	SpriteText label_unit;
	SpriteText label_title;
	SpriteText label_content;

	GameObject maskObj;
	void Start()
	{
		(transform.Find("Btn_Buy").GetComponent<UIButton>()).scriptWithMethodToInvoke = this;
		// OnDestroy removes each of these same handlers, so a destroyed panel no longer receives
		// billing or validation events.
		BillingAndroidManager.purchaseSucceededEvent += ValidateReceipt;
		BillingAndroidManager.purchaseFailedEvent += PurchaseFailed;
		GameController.ValidateSuccess += OnValidateSuccess;
		GameController.ValidateFailed += PurchaseFailed;
		GameController.ValidateResponseError += PurchaseFailed;
	}
	
	void OnDestroy()
	{
		BillingAndroidManager.purchaseSucceededEvent -= ValidateReceipt;
		BillingAndroidManager.purchaseFailedEvent -= PurchaseFailed;
		GameController.ValidateSuccess -= OnValidateSuccess;
		GameController.ValidateFailed -= PurchaseFailed;
		GameController.ValidateResponseError -= PurchaseFailed;
	}
	
	void OnDisable()
	{
	}
	
	/// <summary>
	/// cur_iap_index selects the pack, from 0 to 2, the column range of iapCost and the index into
	/// BaseData.iap_pack_id. iap_id holds the product id of the purchase in flight and is read back
	/// when validation succeeds. ifBuy records that a pack was granted, for ClosePanel.
	/// </summary>
	int cur_iap_index;
	string iap_id;
	bool ifBuy;
	bool ifPurchasing;
	public void Init(int packIndex)
	{
		((OutUIMgr._instance.transform.Find("BattlePanel")).GetComponent<BattleUI>()).ifTouch = false;
		ifBuy = false;
		cur_iap_index = packIndex;
		label_cost = transform.Find("Label_Cost").GetComponent<SpriteText>();
		label_unit = transform.Find("Label_Unit").GetComponent<SpriteText>();
		label_title = transform.Find("Label_Title").GetComponent<SpriteText>();
		label_content = transform.Find("Label_Content").GetComponent<SpriteText>();
		(transform.Find("Sprite_Pack").GetComponent<PackedSprite>()).DoAnim(cur_iap_index);
		
		// On 1x devices the layout is reset and the content label's wrap width is multiplied by
		// gameResolution.
		if(GameController._instance.deviceGen==GameController.DeviceGen._1x)
		{Util.ResetUI(transform);
		label_content.maxWidth*=GameController._instance.gameResolution;
		}
		SpriteText[] labels = transform.GetComponentsInChildren<SpriteText>();
		foreach(SpriteText label in labels)
		{
			// Labels whose font name has 'I' at index 5 get the Inail font pair from
			// GameController, and all others get the Usaf pair; every font name must be at least
			// six characters long.
			if(label.font.name[5]=='I'){
				label.SetFont(GameController._instance.textAssetInail, GameController._instance.fontInailMat);
			}
			
			else{
				label.SetFont(GameController._instance.textAssetUsaf, GameController._instance.fontUsafMat);
			}
		}
	
		// Prices per pack index: row 0 is shown in USD, and row 1 is shown in RMB for Simplified
		// Chinese.
		float[][] iapCost=new float[][]{
				new float[]{0.99f,1.99f,1.99f},
				new float[]{6f,12f,12f}
			};
		
		if(GameController._instance.languageMgr.GetLanguage()== LanguageType.zh_Hans){
			label_cost.Text = iapCost[1][packIndex].ToString();
		label_unit.Text = "RMB";
		}
		else{
		label_cost.Text = iapCost[0][packIndex].ToString();
		label_unit.Text = "USD";
		if(GameController._instance.languageMgr.GetLanguage()==LanguageType.ko)
		{		label_cost.transform.Translate(Vector3.right*5);
			label_content.transform.Translate(Vector3.up*10);
		}
		}
		
		Debug.Log(label_cost.Text.Length);
		// Moves the unit label left by (length − 1) × 20, scaled by gameResolution, so it keeps
		// pace with the cost text's width. "0.99" (4 characters) moves it 60 units, "6" leaves it
		// in place and "12" moves it 20.
		label_unit.transform.localPosition = label_unit.transform.localPosition - Vector3.right * (label_cost.Text.Length * 20-20)*GameController._instance.gameResolution;
		label_title.Text = GameController._instance.languageMgr.TextStrings["PACK"+packIndex];
		label_content.Text = GameController._instance.languageMgr.TextStrings["PACK_INFO_"+packIndex];
		transform.Find("Btn_Buy").GetComponentInChildren<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["BUY"].ToUpper();
		
		// The mask is fetched only once per panel; ClosePanel unsubscribes from MaskTap and
		// releases it.
		if(maskObj==null)
		{
			maskObj = GameController._instance.GetMask();
			maskObj.transform.parent = transform;
			maskObj.transform.localPosition = Vector3.forward*10;
			GameController._instance.MaskTap += new GameController.MaskTapHandler(ClosePanel);
			maskObj.GetComponent<UIButton>().scriptWithMethodToInvoke = GameController._instance;
		}
		// The panel starts at zero scale and grows to full size in 0.3 s; hackMaskBG runs when the
		// tween completes.
		transform.localScale = Vector3.zero;
		iTween.ScaleTo(this.gameObject,iTween.Hash("scale", Vector3.one,"time", .3f,"easetype", iTween.EaseType.linear,"oncomplete","hackMaskBG","oncompletetarget",gameObject));
	}
	/// <summary>
	/// Runs after the scale-in tween. It sets the mask's local scale to one, centres it on x and y
	/// while keeping its depth of 10, and sets its button size to 1100 by 800.
	/// </summary>
	void hackMaskBG()
	{
		maskObj.transform.localScale = Vector3.one;
		Vector3 p = maskObj.transform.localPosition;
		p.x = p.y = 0;
		maskObj.transform.localPosition =p;
		(maskObj.GetComponent<UIButton>()).SetSize(1100f,800f);
	}
	
	void DoBuy()
	{
		// With no network the purchase is not started and ifPurchasing is left unchanged.
		if(Application.internetReachability== NetworkReachability.NotReachable)
		{
			EtceteraAndroid.showAlert("ERROR",GameController._instance.languageMgr.TextStrings["CONN_ERROR"],"Ok");
			return;
		}
		// Ignores taps while a purchase is in flight. The flag is cleared on close, when the
		// purchase or its validation fails, or when the app resumes.
		if(ifPurchasing){
			return;
		}
		ifPurchasing = true;
		FlurryManager.ReportIAP("PACK_#" + cur_iap_index);
		// The product id is stored so ReceiptValidationSuccessful can tell which pack to grant.
		iap_id = BaseData.iap_pack_id[cur_iap_index];
		BillingAndroid.purchaseProduct(iap_id);
	}
	
	/// <summary>
	/// A paid purchase's receipt goes to the validator; only its ValidateSuccess grants the pack.
	/// </summary>
	void ValidateReceipt(string receipt)
	{
		GameController._instance.StartCoroutine(GameController._instance.ValidateDravinixReceipt(receipt, false));
	}
	
	/// <summary>
	/// The validator's response text is not used; success alone grants the pack chosen by iap_id.
	/// </summary>
	void OnValidateSuccess(string response)
	{
		ReceiptValidationSuccessful();
	}
	
	/// <summary>
	/// Shared by the billing failure event and both validation failure events. It clears
	/// ifPurchasing so the buy button works again.
	/// </summary>
	void PurchaseFailed()
	{
		ifPurchasing = false;
		EtceteraAndroid.showAlert("ERROR",GameController._instance.languageMgr.TextStrings["CONN_ERROR"],"Ok");
	}
	
	void ClosePanel()
	{
		// After a successful purchase the battle panel is told to reset its pack position, passing
		// the pack index plus one.
		if(ifBuy)
		{
			(OutUIMgr._instance.transform.Find("BattlePanel").GetComponent<BattleUI>()).ResetPackPosition(cur_iap_index+1);
			
		}
		((OutUIMgr._instance.transform.Find("BattlePanel")).GetComponent<BattleUI>()).ifTouch = true;
		GameController._instance.MaskTap -= new GameController.MaskTapHandler(ClosePanel);
		GameController._instance.ReleaseMask();
		ifPurchasing = false;
		// Destroying the panel triggers OnDestroy, which drops the event subscriptions.
		Destroy(gameObject);
	}
	
	void OnApplicationPause(bool ifPause)
	{
		// When the app resumes the in-flight flag is cleared, so buying is possible again even if
		// no billing callback arrived.
		if(!ifPause)ifPurchasing = false;
	}
	
	void ReceiptValidationSuccessful()
	{
		Debug.Log("receipt validation successful!" + iap_id);	
		// If iap_id matches none of the three pack ids, nothing is granted, but the player is
		// still saved, the success popup still shows and the panel still closes.
		if(iap_id==BaseData.iap_pack_id[0]){
			ifBuy = true;
			AddIAP0();
		}
		else if(iap_id==BaseData.iap_pack_id[1])
		{
			ifBuy = true;
			AddIAP1();
		}
		else if(iap_id==BaseData.iap_pack_id[2])
		{
			ifBuy = true;
			AddIAP2();
		}
		
		Player._instance.Save();
		string buySucccess = GameController._instance.languageMgr.TextStrings["BUY_SUCCESS"];
		Player._instance.achievementMgr.PopInfo(buySucccess,buySucccess);
		ClosePanel();
	}
	/// <summary>
	/// Pack 0 adds 3 to each count stored under I1_1 through I8_1 in ht_skill and skips keys that
	/// are absent, so a count of 2 becomes 5. It then sets ifBuyPack1 and adds 45000 gold. The
	/// stored values must be boxed ints for the casts.
	/// </summary>
	void AddIAP0()
	{
		Debug.Log("Do IAP1");
		int tmp;
		if(Player._instance.ht_skill.Contains("I1_1"))
		{
			tmp = (int)Player._instance.ht_skill["I1_1"];
			Debug.Log("tmp " + tmp);
			Player._instance.ht_skill["I1_1"] = tmp+3;
		}
		else{
			Debug.Log("Ca!!!");
		}
		if(Player._instance.ht_skill.Contains("I2_1"))
		{
			tmp = (int)Player._instance.ht_skill["I2_1"];
			Player._instance.ht_skill["I2_1"]=tmp+3;
		}
		if(Player._instance.ht_skill.Contains("I3_1"))
		{
			tmp = (int)Player._instance.ht_skill["I3_1"];
			Player._instance.ht_skill["I3_1"]=tmp+3;
		}
		
		if(Player._instance.ht_skill.Contains("I4_1"))
		{
			tmp = (int)Player._instance.ht_skill["I4_1"];
			Player._instance.ht_skill["I4_1"]=tmp+3;
		}
		if(Player._instance.ht_skill.Contains("I5_1"))
		{
			tmp = (int)Player._instance.ht_skill["I5_1"];
			Player._instance.ht_skill["I5_1"]=tmp+3;
		}
		if(Player._instance.ht_skill.Contains("I6_1"))
		{
			tmp = (int)Player._instance.ht_skill["I6_1"];
			Player._instance.ht_skill["I6_1"]=tmp+3;
		}
		if(Player._instance.ht_skill.Contains("I7_1"))
		{
			tmp = (int)Player._instance.ht_skill["I7_1"];
			Player._instance.ht_skill["I7_1"]=tmp+3;
		}
		if(Player._instance.ht_skill.Contains("I8_1"))
		{
			tmp = (int)Player._instance.ht_skill["I8_1"];
			Player._instance.ht_skill["I8_1"]=tmp+3;
		}
		Player._instance.ifBuyPack1 = true;
		Player._instance.AddGold(45000);
	}
	
	/// <summary>
	/// Pack 1 only sets the ifAQAPUnLocked flag on the player.
	/// </summary>
	void AddIAP1()
	{
		Debug.Log("Do IAP2");
		Player._instance.ifAQAPUnLocked= true;
	}
	
	/// <summary>
	/// Pack 2 sets every ht_army entry whose comma-separated value starts with level 0 to "1,0":
	/// "0,3" becomes "1,0" while "2,1" is left alone. Keys are gathered first and changed in a
	/// second loop because a Hashtable can't be modified while it is being enumerated.
	/// </summary>
	void AddIAP2()
	{
		Debug.Log("Do IAP3");
		
		Hashtable ht = Player._instance.ht_army;
		Queue q = new Queue();
		string[] value;
		int lv;
		foreach(DictionaryEntry item in ht)
		{
			value = ((string)item.Value).Split(',');
			lv = int.Parse(value[0]);
			if(lv==0)
			{
				q.Enqueue(item.Key);
			}
		}
		
		foreach(object key in q)
		{
			ht[key] = "1,0";
		}
		q.Clear();
		q = null;
		
		// The unlock-all achievement is reported only if it isn't held yet and the player now has
		// every army unlocked.
		if(Player._instance.achievementMgr.GetAchievement(AchievementMgr.ACHIEVEMENT.ITEM_UNLOCK_ALL)==false)
		{
			if(Player._instance.ifUnlockAllArmy())
			{
				Player._instance.achievementMgr.ReportAchievement(AchievementMgr.ACHIEVEMENT.ITEM_UNLOCK_ALL);
			}
		}
	}
}
