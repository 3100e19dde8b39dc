using UnityEngine;

/// <summary>
/// Pooled icon that appears at a given position and fades in while rising 15 units per second;
/// after one second it resets its colour and returns its object to the pool through
/// ObjectPoolManager.
/// </summary>
public class RecoverHealthIcon : MonoBehaviour {

	private PackedSprite sprite;
	
	float stepper = 0;						//trans value of color and size
	private static float speed = 2f;		

	private Color tmpColor;
	
	private Vector3 tmpVec = new Vector3(0, 0, 0);
	
	private bool isMoving;
	
	void Awake()
	{
		isMoving = false;
		
		tmpColor = new Color(255, 255, 255, 0);
		
		sprite = GetComponent<PackedSprite>();

		sprite.SetColor(tmpColor);
	}
	
	public void Init(Vector3 startPos)
	{
		this.transform.position = startPos;

		tmpColor = new Color(255, 255, 255, 0);
		
		sprite.SetColor(tmpColor);
		
		// Alpha starts at -0.5 and rises 2 per second, so the icon becomes visible after 0.25 s
		// and reaches 1 at 0.75 s, before CompletePop runs at 1 s.
		stepper = -0.5f;
		
		if(IsInvoking("CompletePop")) CancelInvoke("CompletePop");
		
		Invoke("CompletePop", 1.0f);
		
		isMoving = true;
	}

	void Update()
	{
		if(!isMoving)
		return;
		
		isMoving = true;
		
		stepper += Time.deltaTime*speed;
		
		tmpColor.a = stepper;
		
		sprite.SetColor(tmpColor);
		
		tmpVec = this.transform.position;
		
		tmpVec.y += Time.deltaTime*15.0f;
		
		this.transform.position = tmpVec;
	}

	private void CompletePop()
	{
		isMoving = false;
		
		sprite.SetColor(new Color(255, 255, 255, 0));
		
		ObjectPoolManager.destroyPooled(gameObject);
	}	
}
