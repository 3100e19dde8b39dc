/*
 * Pooled floating label that shows a "+" value at a position, fades it in while it drifts upward,
 * and then returns its object to the pool. Awake caches the SpriteText and sets its font and a
 * resolution-scaled size. Either text-taking Init then resets the position, colour, alpha ramp and
 * a two-second CompletePop timer, and Update animates only while isMoving is true. The
 * parameterless Init sets up a static white label and disables the component instead.
 */
using UnityEngine;

public class PowerText : MonoBehaviour {
	private SpriteText textSprite;
	
	float stepper = 0;						//trans value of color and size
	private static float speed = 2f;			//logic and render update speed (1.0=100%)

	private Color tmpColor;
	
	private Vector3 tmpVec = new Vector3(0, 0, 0);
	
	private bool isMoving;
	
	void Awake()
	{
		isMoving = false;
		
		// Yellow with zero alpha, so the label stays invisible until Init starts the ramp.
		tmpColor = new Color(1f, 1f, 0, 0);
		
		textSprite = GetComponent<SpriteText>();
		
		textSprite.SetFont(GameController._instance.textAssetInail, GameController._instance.fontInailMat);
		
		textSprite.SetCharacterSize(textSprite.characterSize * GameController._instance.gameResolution);
		
		textSprite.SetColor(tmpColor);
	}
	
	public void Init(int coin, Vector3 startPos)
	{
		// Sets a fixed size of 10 or 15 by device generation, replacing the resolution-scaled size
		// set in Awake.
		if(GameController._instance.deviceGen == GameController.DeviceGen._1x)
		{
			textSprite.SetCharacterSize(10);
		}
		else
		{
			textSprite.SetCharacterSize(15);	
		}
		
		this.transform.position = startPos;

		tmpColor = new Color(1f, 1f, 0, 0);
		
		textSprite.SetColor(tmpColor);
		
		GetComponent<SpriteText>().Text = "+"+coin;

		// Alpha starts below zero, so at speed 2 the text stays invisible for 0.25 s and reaches
		// full alpha after 0.75 s.
		stepper = -0.5f;
		
		// Cancelling a pending CompletePop keeps a reused label from being pooled early by the
		// previous call's timer.
		if(IsInvoking("CompletePop")) CancelInvoke("CompletePop");
		
		Invoke("CompletePop", 2.0f);
		
		isMoving = true;
		
		enabled = true;		
	}
	
	public void Init(string text, Vector3 startPos)
	{
		if(GameController._instance.deviceGen == GameController.DeviceGen._1x)
		{
			textSprite.SetCharacterSize(10);
		}
		else
		{
			textSprite.SetCharacterSize(15);	
		}
		
		this.transform.position = startPos;

		tmpColor = new Color(1f, 1f, 0, 0);
		
		textSprite.SetColor(tmpColor);

		// The string is shown after a "+", just as the number overload does, so "x2" becomes
		// "+x2".
		GetComponent<SpriteText>().Text = "+"+text;
		
		stepper = -0.5f;
		
		if(IsInvoking("CompletePop")) CancelInvoke("CompletePop");
		
		Invoke("CompletePop", 2.0f);
		
		isMoving = true;
		
		enabled = true;		
	}
	
	public void Init()
	{
		tmpColor = Color.white;
		
		textSprite = GetComponent<SpriteText>();
		
		textSprite.SetFont(GameController._instance.textAssetInail, GameController._instance.fontInailMat);
		
		if(GameController._instance.deviceGen == GameController.DeviceGen._1x)
		{
			textSprite.SetCharacterSize(10);
		}
		else
		{
			textSprite.SetCharacterSize(15);	
		}
		
		textSprite.SetColor(tmpColor);
		
		isMoving = false;
		
		// With the component disabled and isMoving false, Update neither fades nor moves this
		// label.
		enabled = false;		
	}
	
	void Update()
	{
		if(!isMoving)
		return;
		
		isMoving = true;
		
        stepper += Time.deltaTime*speed;
		
		tmpColor.a = stepper;
		
		textSprite.SetColor(tmpColor);
		
		tmpVec = this.transform.position;
		
		// The label rises 10 units per second, independent of frame rate.
		tmpVec.y += Time.deltaTime*10.0f;
		
		this.transform.position = tmpVec;
	}

	
	
	private void CompletePop()
	{
		isMoving = false;
		
		textSprite.SetColor(new Color(1f, 1f, 0, 0));
		
		// Resets the label to invisible yellow and hands the object back to ObjectPoolManager, so
		// it stays hidden until the next Init.
		ObjectPoolManager.destroyPooled(gameObject);
	}
	
}
