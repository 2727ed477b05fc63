using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Holds the texts of the chosen language for every scene: the first one made is kept across
/// scene loads.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
	public static LocalizationManager instance;

	private Dictionary<string, string> localizedText;
	private bool isReady = false;
	private string missingTextString = "Localized text not found";

	void Awake () {
		instance = this;
		DontDestroyOnLoad (gameObject);
	}

	/// <summary>
	/// Reads StreamingAssets/fileName, such as "pt.json", and is ready once its items are in.
	/// </summary>
	public void LoadLocalizedText (string fileName) {
		localizedText = new Dictionary<string, string> ();
		string dataAsJson = File.ReadAllText (Path.Combine (Application.streamingAssetsPath, fileName));
		LocalizationData loadedData = JsonUtility.FromJson<LocalizationData> (dataAsJson);
		foreach (LocalizationItem item in loadedData.items) localizedText[item.key] = item.value;
		isReady = true;
	}

	public string GetLocalizedValue (string key) {
		return localizedText.ContainsKey (key) ? localizedText[key] : missingTextString;
	}

	public bool GetIsReady () {
		return isReady;
	}
}
