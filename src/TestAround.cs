using UnityEngine;

/// <summary>
/// Space toggles the sprite's horizontal mirror by flipping x scale between -1 and 1.
/// </summary>
public class TestAround : MonoBehaviour 
{
	private bool flag;

	// Use this for initialization
	void Start () 
	{
		flag = false;
	}
	
	void Around()
	{
		if(flag == false)
    	{
	    	// A tween time of 0 applies the scale straight away.
	    	iTween.ScaleTo (gameObject, new Vector3(-1f, 1f, 1f), 0f);
    	}
    	else
    	{
    		iTween.ScaleTo (gameObject, new Vector3(1f, 1f, 1f), 0f);
    	}
    	flag = !flag;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Space))
		{
			Around();
		}
	}
}
