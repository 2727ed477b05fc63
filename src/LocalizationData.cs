/*
 * Serializable shapes for localized text: a list of items, each pairing a lookup key with its
 * text.
 */
using UnityEngine;

[System.Serializable]
public class LocalizationData 
{
	public LocalizationItem[] items;
}
[System.Serializable]
public class LocalizationItem
{
	public string key;
	public string value;
}
