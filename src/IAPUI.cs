/*
 * Shows a five-pack gold shop and runs its Android purchase flow. Start localizes the labels,
 * fills each slot from IAP1 to IAP5 with a price from cost_list and a gold amount from
 * gold_add_id, and adjusts the layout for each device. A BuyIAP handler first checks the network
 * and isPurchasing; RequestProduct then stores the pack id and starts a billing purchase. A
 * successful purchase sends the receipt to GameController for validation, and ValidateSuccess
 * credits the matching pack, saves the player and clears isPurchasing. Events are subscribed in
 * Awake and removed in OnDestroy, and every failure path ends in PurchaseFailed.
 */
using UnityEngine;

public class IAPUI : MonoBehaviour 
{
	// Use this for initialization
	void Awake ()
	{
		// The texture is loaded only when the material has none, using the
		// Atlas/<resolutionAppend>/<material name> path in Resources.
		if(shop_main_bg_mat.mainTexture==null)
		{	
			shop_main_bg_mat.mainTexture = Resources.Load("Atlas/" + GameController._instance.resolutionAppend + "/" + shop_main_bg_mat.name) as Texture;
		}
		
		label_name=transform.Find("Label_Name").GetComponent<SpriteText>();
		label_gold=transform.Find("Label_Gold").GetComponent<SpriteText>();
		
		// These handlers are attached through class-level events, so they hold a reference to this
		// instance until OnDestroy removes them. PurchaseFailed serves billing failure and both
		// validation failure events.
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
	
    void Start()
    {
		transform.Find("BG").GetComponent<SimpleSprite>().SetUVs(new Rect(0, 1f, 1f, 1f));
		transform.Find("BG").GetComponent<SimpleSprite>().UpdateUVs();

        SpriteText[] texts = transform.GetComponentsInChildren<SpriteText>();
        foreach (SpriteText text in texts)
        {
            // The same sixth-character font rule used in the help panel applies here, but the
            // fonts come from GameController's text assets and materials.
            if (text.font.name[5] == 'I')
            {
                text.SetFont(GameController._instance.textAssetInail, GameController._instance.fontInailMat);
            }
            else
            {
                text.SetFont(GameController._instance.textAssetUsaf, GameController._instance.fontUsafMat);
            }
        }

		// The embedded RGBA(...) tokens give the level number and the gold amount their own
		// colours.
		label_name.Text=Player._instance.playerName + " " + GameController._instance.languageMgr.TextStrings["LV"] + " RGBA(0,0.992,0,1)" + Util.GetCommanderLevel(Player._instance.exp);
		label_gold.Text=GameController._instance.languageMgr.TextStrings["GOLD"] + ":RGBA(1,0.894,0,1)" + Player._instance.GetFormatGold();
		
		
		// Row 0 holds the USD prices; cost_index picks the row. For English, slot IAP3 shows
		// cost_list[0][2], which is 9.99.
		float[][] cost_list={new float[] {0.99f,4.99f,9.99f,19.99f,49.99f}
												,new float[] {6,30,68,128,328}};
		
		string currency_type;
        // Only zh_Hans gets the RMB unit label; every other language shows USD.
        if (GameController._instance.languageMgr.GetLanguage() == LanguageType.zh_Hans)
        {
            currency_type = "RMB ";
        }
        else
        {
			currency_type="USD ";
		}
        transform.Find("IAP1/Label_Money_Unit").GetComponentInChildren<SpriteText>().Text=currency_type;
        transform.Find("IAP2/Label_Money_Unit").GetComponentInChildren<SpriteText>().Text=currency_type;
        transform.Find("IAP3/Label_Money_Unit").GetComponentInChildren<SpriteText>().Text=currency_type;
        transform.Find("IAP4/Label_Money_Unit").GetComponentInChildren<SpriteText>().Text=currency_type;
        transform.Find("IAP5/Label_Money_Unit").GetComponentInChildren<SpriteText>().Text=currency_type;

        int cost_index;
        // English uses row 0. It also shrinks every gold and cost label to 85 percent and raises
        // each cost label by 4 units. Other languages use their LanguageType value as the row
        // index.
        if (GameController._instance.languageMgr.GetLanguage() == LanguageType.en)
        {
            cost_index = 0;

			SpriteText temp;
			
			temp=transform.Find("IAP1/Label_Gold").GetComponentInChildren<SpriteText>();
			temp.SetCharacterSize(temp.characterSize*0.85f);
			
			temp=transform.Find("IAP2/Label_Gold").GetComponentInChildren<SpriteText>();
			temp.SetCharacterSize(temp.characterSize*0.85f);
			
			temp=transform.Find("IAP3/Label_Gold").GetComponentInChildren<SpriteText>();
			temp.SetCharacterSize(temp.characterSize*0.85f);
			
			temp=transform.Find("IAP4/Label_Gold").GetComponentInChildren<SpriteText>();
			temp.SetCharacterSize(temp.characterSize*0.85f);
			
			temp=transform.Find("IAP5/Label_Gold").GetComponentInChildren<SpriteText>();
			temp.SetCharacterSize(temp.characterSize*0.85f);
			
			temp=transform.Find("IAP1/Label_Cost").GetComponentInChildren<SpriteText>();
			temp.SetCharacterSize(temp.characterSize*0.85f);
			temp.transform.Translate(Vector3.up*4);
			
			temp=transform.Find("IAP2/Label_Cost").GetComponentInChildren<SpriteText>();
			temp.SetCharacterSize(temp.characterSize*0.85f);
			temp.transform.Translate(Vector3.up*4);
			
			temp=transform.Find("IAP3/Label_Cost").GetComponentInChildren<SpriteText>();
			temp.SetCharacterSize(temp.characterSize*0.85f);
			temp.transform.Translate(Vector3.up*4);
			
			temp=transform.Find("IAP4/Label_Cost").GetComponentInChildren<SpriteText>();
			temp.SetCharacterSize(temp.characterSize*0.85f);
			temp.transform.Translate(Vector3.up*4);
			
			temp=transform.Find("IAP5/Label_Cost").GetComponentInChildren<SpriteText>();
			temp.SetCharacterSize(temp.characterSize*0.85f);
			temp.transform.Translate(Vector3.up*4);
			
			
        }
        else
        {
			cost_index=(int)GameController._instance.languageMgr.GetLanguage();
		}

        transform.Find("IAP1/Label_Gold_Text").GetComponentInChildren<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["GOLD"];
        transform.Find("IAP1/Label_Cost").GetComponentInChildren<SpriteText>().Text = cost_list[cost_index][0].ToString();
        // The {0:0,0} format adds group separators, so 45000 shows as 45,000 under a culture that
        // groups digits with commas.
        transform.Find("IAP1/Label_Gold").GetComponentInChildren<SpriteText>().Text = string.Format("{0:0,0}", gold_add_id[0]);

        transform.Find("IAP2/Label_Gold_Text").GetComponentInChildren<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["GOLD"];
        transform.Find("IAP2/Label_Cost").GetComponentInChildren<SpriteText>().Text = cost_list[cost_index][1].ToString();
        transform.Find("IAP2/Label_Gold").GetComponentInChildren<SpriteText>().Text = string.Format("{0:0,0}", gold_add_id[1]);

        transform.Find("IAP3/Label_Gold_Text").GetComponentInChildren<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["GOLD"];
        transform.Find("IAP3/Label_Cost").GetComponentInChildren<SpriteText>().Text = cost_list[cost_index][2].ToString();
        transform.Find("IAP3/Label_Gold").GetComponentInChildren<SpriteText>().Text = string.Format("{0:0,0}", gold_add_id[2]);

        transform.Find("IAP4/Label_Gold_Text").GetComponentInChildren<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["GOLD"];
        transform.Find("IAP4/Label_Cost").GetComponentInChildren<SpriteText>().Text = cost_list[cost_index][3].ToString();
        transform.Find("IAP4/Label_Gold").GetComponentInChildren<SpriteText>().Text = string.Format("{0:0,0}", gold_add_id[3]);

        transform.Find("IAP5/Label_Gold_Text").GetComponentInChildren<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["GOLD"];
        transform.Find("IAP5/Label_Cost").GetComponentInChildren<SpriteText>().Text = cost_list[cost_index][4].ToString();
        transform.Find("IAP5/Label_Gold").GetComponentInChildren<SpriteText>().Text = string.Format("{0:0,0}", gold_add_id[4]);

		transform.Find("Btn_Back").GetComponentInChildren<SpriteText>().Text=GameController._instance.languageMgr.TextStrings["BACK"];

		
		if(GameController._instance.deviceGen==GameController.DeviceGen._1x)
		{
			Util.ResetUI(transform);
		}
		else if(GameController._instance.deviceGen==GameController.DeviceGen._kindle)
		{
			transform.Find("BG").GetComponent<SimpleSprite>().SetSize(1024f,687f);
			transform.Find("BG").Translate(-30f*Vector3.up);
			label_name.transform.Translate(-10f*Vector3.up);
			label_gold.transform.Translate(-10f*Vector3.up);
		}
		else if(GameController._instance.deviceGen==GameController.DeviceGen._hd)
		{
			transform.Find("BG").GetComponent<SimpleSprite>().SetSize(1080f,720f);
			label_name.transform.Translate(Vector3.up*25);
			label_gold.transform.Translate(Vector3.up*25);
		}
		else if(GameController._instance.deviceGen==GameController.DeviceGen._2x)
		{
			// On _2x the background is scaled by bgResolutionRatio and moved down by
			// 320*(ratio-1)/2. With a ratio of 1.2 it becomes 1152 by 768 and moves down 32 units.
			transform.Find("BG").GetComponent<SimpleSprite>().SetSize(960f*GameController._instance.bgResolutionRatio,640f*GameController._instance.bgResolutionRatio);
			transform.Find("BG").Translate(-Vector3.up*320*(GameController._instance.bgResolutionRatio-1f)/2f);
		}
    }
	
	void OnDisable()
	{
		
	}
	
	/// <summary>
	/// Back handler. The shop's gold label is refreshed first so that purchases made here appear.
	/// The parent manager's current panel is then brought forward again, and this object is
	/// destroyed, which runs OnDestroy and removes the event handlers.
	/// </summary>
	void OnCancel()
	{
		ShopUI.instance.RefreshGold();

        UIPanelManager panelMgr = transform.parent.GetComponent<UIPanelManager>();
        UIPanelBase curPanel = panelMgr.CurrentPanel;
        curPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);

        Destroy(gameObject);
	}

    /// <summary>
    /// The five BuyIAP handlers differ only in the pack index they pass on. With no network, the
    /// alert is shown before the busy check and isPurchasing is left unchanged.
    /// </summary>
    void BuyIAP1()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            EtceteraAndroid.showAlert("ERROR", GameController._instance.languageMgr.TextStrings["CONN_ERROR"], "Ok");

            return;
        }

        // Ignores taps while a purchase is running. The flag is cleared when a receipt validates,
        // when the purchase or its validation fails, or when the app resumes from pause.
        if (isPurchasing) return;
        
        isPurchasing = true;
        cur_iap_index=0;
		RequestProduct(cur_iap_index);
    }
	
	void BuyIAP2()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            EtceteraAndroid.showAlert("ERROR", GameController._instance.languageMgr.TextStrings["CONN_ERROR"], "Ok");

            return;
        }

        if (isPurchasing) return;
        
        isPurchasing = true;
        cur_iap_index=1;
		RequestProduct(cur_iap_index);
    }
	
	void BuyIAP3()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            EtceteraAndroid.showAlert("ERROR", GameController._instance.languageMgr.TextStrings["CONN_ERROR"], "Ok");

            return;
        }

        if (isPurchasing) return;
        
        isPurchasing = true;
        
        cur_iap_index=2;
		RequestProduct(cur_iap_index);
    }
	
	void BuyIAP4()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            EtceteraAndroid.showAlert("ERROR", GameController._instance.languageMgr.TextStrings["CONN_ERROR"], "Ok");

            return;
        }

        if (isPurchasing) return;
        isPurchasing = true;
        
        cur_iap_index=3;
		RequestProduct(cur_iap_index);
    }
	
	void BuyIAP5()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            EtceteraAndroid.showAlert("ERROR", GameController._instance.languageMgr.TextStrings["CONN_ERROR"], "Ok");

            return;
        }

        if (isPurchasing) return;
        isPurchasing = true;
        
        cur_iap_index=4;
		RequestProduct(cur_iap_index);
    }

    /// <summary>
    /// Resuming (ifPause false) clears isPurchasing, so a purchase that never reported back does
    /// not keep blocking the buy buttons.
    /// </summary>
    void OnApplicationPause(bool ifPause)
    {
        if (!ifPause)
        {
            isPurchasing = false;
        }
    
    }

    /// <summary>
    /// Reports the pack as GOLD_#1 to GOLD_#5 (index plus one), then keeps its id in iap_id.
    /// ReceiptValidationSuccessful later matches that id to decide how much gold to add.
    /// </summary>
    void RequestProduct(int productIndex)
    {
        Debug.Log("IAP ID:" + gold_pack_id[productIndex]);

        FlurryManager.ReportIAP("GOLD_#" + (productIndex + 1));
		
        iap_id = gold_pack_id[productIndex];
        BillingAndroid.purchaseProduct(iap_id);
    }

    /// <summary>
    /// A paid purchase's receipt goes to the validator; only its ValidateSuccess credits the pack.
    /// </summary>
    void ValidateReceipt(string receipt)
    {
        // The validation coroutine runs on GameController rather than on this component, so it
        // keeps running independently of this object's own coroutines.
        GameController._instance.StartCoroutine(GameController._instance.ValidateDravinixReceipt(receipt, false));
    }

    void OnValidateSuccess(string response)
    {
        ReceiptValidationSuccessful();
    }

    /// <summary>
    /// Clearing isPurchasing here lets the player start another purchase after any billing or
    /// validation failure.
    /// </summary>
    void PurchaseFailed()
    {
        isPurchasing = false;
        EtceteraAndroid.showAlert("ERROR", GameController._instance.languageMgr.TextStrings["CONN_ERROR"], "Ok");
    }

    /// <summary>
    /// iap_id is matched against gold_pack_id to find the pack. An id that matches none adds no
    /// gold, yet the dialog hiding, the save, the message and the flag reset still run.
    /// </summary>
    void ReceiptValidationSuccessful()
    {
        Debug.Log("receipt validation successful!" + iap_id);

        if (iap_id == gold_pack_id[0])
        {
			AddGold(0);
		}
        else if (iap_id == gold_pack_id[1])
        {
			AddGold(1);
		}
        else if (iap_id == gold_pack_id[2])
        {
			AddGold(2);
		}
        else if (iap_id == gold_pack_id[3])
        {
			AddGold(3);
		}
        else if (iap_id == gold_pack_id[4])
        {
			AddGold(4);
		}
		
		EtceteraAndroid.hideProgressDialog();
        
		// Saving comes after AddGold, so the stored player data includes the new pack.
		Player._instance.Save();
		
		string message=GameController._instance.languageMgr.TextStrings["BUY_SUCCESS"];
        Player._instance.achievementMgr.PopInfo(message, message);

        isPurchasing = false;
	
    }
	
	/// <summary>
	/// preGold is read before adding, so the new IAPGoldEffect counts the label from the old total
	/// to the new one over 2 seconds. For pack index 1 with 10,000 gold, it runs from 10,000 to
	/// 260,000.
	/// </summary>
	void AddGold(int index)
	{
		int preGold=Player._instance.gold;
		
		Player._instance.AddGold(gold_add_id[index]);
		
		IAPGoldEffect goldEffect=label_gold.gameObject.AddComponent<IAPGoldEffect>();
		goldEffect.StartIncrease(label_gold,preGold,Player._instance.gold,2f);
		
	}
		
	SpriteText label_name;
	SpriteText label_gold;

	public Material shop_main_bg_mat;
	
	int cur_iap_index;

    string iap_id;
    
    bool isPurchasing = false;

    /// <summary>
    /// Parallel arrays: pack i has product id gold_pack_id[i] and grants gold_add_id[i], and Start
    /// shows gold_add_id[i] in slot IAP(i+1).
    /// </summary>
    string[] gold_pack_id = {"1040637", "1040653", "1040639", "1040640", "1040641"};
    int[] gold_add_id = { 45000, 250000, 600000, 1350000, 3750000 };
    
    
}
