/*
 * Pulsing highlight placed on slots and cards; Update fades its alpha continuously while keeping
 * the colour set by SetYellow, SetWhite or StopInTime.
 */
using UnityEngine;

public class Box : MonoBehaviour
{
	static Color yellowCol = new Color(1f,215f/255f,51f/255f);
	private PackedSprite _boxSprite;
	private Color currentColor;
	private bool ifGradient = false;
	void Awake()
	{
		_boxSprite = this.GetComponent<PackedSprite>();
		currentColor = Color.white;
		
		//_1x 320*480
		if(GameController._instance.deviceGen==GameController.DeviceGen._1x)
		{
			_boxSprite.SetSize(_boxSprite.width*GameController._instance.gameResolution,_boxSprite.height*GameController._instance.gameResolution);
		}
	}
	void Update()
	{
		
		// Alpha runs from 0.1 up to 1.5 and back, each half-cycle taking 0.7 seconds.
		currentColor.a = Mathf.PingPong(Time.time*2, 1.4f)+0.1f;
		
		_boxSprite.SetColor(currentColor);
	}
	
	public void StopInTime(float _time, Color _color)
	{
		currentColor = _color;
		Destroy(this.gameObject, _time);
	}
	
	public void SetYellow()
	{
		currentColor = yellowCol;
	}
	public void SetWhite()
	{
		currentColor = Color.white;
	}
}
