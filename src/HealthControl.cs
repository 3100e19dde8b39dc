/*
 * Shows current over full value on a pooled progress bar placed at an offset under a root
 * transform, coloured by thresholds and faded by an alpha of 0 or 1. Init must run first, because
 * it fetches the bar that ResetValue and Hide use.
 */
using UnityEngine;

public class HealthControl : MonoBehaviour {

	private float fullValue;
	UIProgressBar _bar;
	Color co;
	Transform _transform;
	Vector2 offSet;
	int offsetX	= 0;
	int offsetY	= 0;
	float al	= 0.0f;

	float curValue	= 0.0f;

	// ----------------------------------------
	public bool IsHide()
	{
		if(al == 0.0f)
			return true;
		else
			return false;
	}

	// ----------------------------------------
	public void Hide(bool _isHide)
	{
		if(_isHide)
			al	= 0.0f;
		else
			al	= 1.0f;

		ResetValue(curValue);
	}

	public void ResetValue(float _value)
	{
		curValue	= _value;

		// Values at or below zero show as empty. Up to 0.25 is red, up to 0.5 yellow, otherwise
		// green. Example: 40 of 200 gives 0.2, which is red.
		if(_value > 0)
			_bar.Value	= _value / fullValue;
		else
			_bar.Value	= 0.0f;

		if(_bar.Value <= 0.25)
		{
			co	= new Color(1.0f,0.0f,0.0f,al);
			_bar.SetColor(co);
		}
		else if(_bar.Value <= 0.5)
		{
			co	= new Color(1.0f,1.0f,0.0f,al);
			_bar.SetColor(co);
		}
		else
		{
			co	= new Color(0.0f,1.0f,0.0f,al);
			_bar.SetColor(co);
		}
	}

	// ----------------------------------------
	public void SetFullValue(float _fullValue)
	{
		fullValue	= _fullValue;
	}

	// ----------------------------------------
	public void Init(float _fullValue,Transform _root,Vector2 _offSet)
	{
		offSet	= _offSet;
		// A new bar starts full and green but invisible until Hide(false).
		al	= 0.0f;
		fullValue	= _fullValue;
		curValue	= fullValue;
		_bar		= GetComponent<UIProgressBar>();
		co			= new Color(0.0f,1.0f,0.0f,al);
		_bar.SetColor(co);
		_bar.Value	= 1.0f;
		_transform	= transform;
		_transform.parent	 = _root;
		_transform.localPosition	= new Vector3(offSet.x,offSet.y,0f);
		_transform.localRotation	= Quaternion.identity;
	}

	// ----------------------------------------
	public void InnerDestroy()
	{
		// The bar is detached from its root before it goes back to the pool.
		_transform.parent	= null;
		ObjectPoolManager.destroyPooled(gameObject);
		transform.localScale	= Vector3.one;
	}
}
