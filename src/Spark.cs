using UnityEngine;

/// <summary>
/// Pulses the alpha of a sprite and its child text with iTween value tweens that ping-pong from 1
/// to 0.4 until the component is destroyed, with every tween update routed to changeFade.
/// </summary>
public class Spark : MonoBehaviour {
	private SpriteRoot _sprite;
	private SpriteText _text;
	
	void Start () {
		_sprite = GetComponent<SpriteRoot>();
		_text = GetComponentInChildren<SpriteText>();
	}
	
	Color tmpColor;
	Color _toColor;
	public void SparkColor(Color toColor){
		
		// SparkColor keeps the given colour's RGB for the pulse, while the other entry points
		// pulse white.
		_toColor = toColor;
		tmpColor = _toColor;
		iTween.ValueTo(gameObject, iTween.Hash(
		  "from", 1,
		  "to", 0.4f,
		  "time", 0.5f,
		  "delay", 0.2f,
		  "onupdate", "changeFade",
		  "looptype", iTween.LoopType.pingPong,
		  "easetype", iTween.EaseType.linear
		));
	}
	
	public void SparkFade(float _from, float _to){
		this.SparkFade(_from,_to,0.5f);
	}
	public void SparkFade(float _from, float _to, float _time){
		tmpColor = Color.white;
		iTween.ValueTo(gameObject, iTween.Hash(
		  "from", _from,
		  "to", _to,
		  "time", _time,
		  "delay", 0.2f,
		  "onupdate", "changeFade",
		  "looptype", iTween.LoopType.pingPong,
		  "easetype", iTween.EaseType.linear
		));
	}
	
	public void SparkInTime(float time){
		tmpColor = Color.white;
		iTween.ValueTo(gameObject, iTween.Hash(
		  "from", 1,
		  "to", 0.4f,
		  "time", 0.5f,
		  "delay", 0.2f,
		  "onupdate", "changeFade",
		  "looptype", iTween.LoopType.pingPong,
		  "easetype", iTween.EaseType.linear
		));
		// Removing the component after time seconds runs OnDestroy, which stops the looping tween.
		Destroy(this,time);
	}
	
	void changeFade(float newValue){
		tmpColor.a = newValue;
		// Both references are checked because Start may not have run yet, or the object may lack
		// one of them.
		if(_text){
			_text.SetColor(tmpColor);			
		}
		if(_sprite){
			_sprite.SetColor(tmpColor);	
		}
	}
	
	void OnDestroy(){
		// iTween.Stop on the GameObject halts every tween on it; both visuals are then restored to
		// opaque white.
		iTween.Stop(gameObject);
		if(_sprite){
			_sprite.SetColor(Color.white);
		}
		if(_text){
			_text.SetColor(Color.white);
		}
	}
}
