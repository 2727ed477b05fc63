/*
 * On Start, replaces the text of the Text component on this object with LocalizationManager's
 * value for key.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour 
{
	public string key;
	
	void Start () 
	{
		Text text = GetComponent<Text> ();
		text.text = LocalizationManager.instance.GetLocalizedValue (key);
	}
}
