using UnityEngine;
using System.Collections;

/// <summary>
/// Reveals a string on a SpriteText one space-separated word at a time, starting after a one-second
/// delay.
/// </summary>
public class TypeEffect : MonoBehaviour {
	private SpriteText _label;
	string _text;
	string _word;
	
	void Awake(){
		isTyping = false;
		_label = GetComponent<SpriteText>();
	}
	
	private bool isTyping;
	
	public void StartType(string text){
		// Calls made while text is still typing are ignored, not queued.
		if(isTyping) return;
		isTyping = true;
		
		_text = text;
		_word = string.Empty;
		_label.Text = string.Empty;
		StartCoroutine(TypeText());
	}
	
    private IEnumerator TypeText() {
		yield return new WaitForSeconds(1);
		string[] arr = _text.Split(' ');
		foreach(string str in arr){
			// Each word adds a trailing space, so "a b" ends as "a b "; repeated spaces produce
			// empty entries that add extra spaces.
			_word += str + ' ';
			_label.Text = _word;
			yield return new WaitForSeconds(0.05f);
		}
		isTyping = false;
	}
	
}
