/*
 * In the PreLoad scene, seeds the Chances setting, reapplies a saved language, and holds the scene
 * until localization is ready before loading Start. If no language is saved yet, GO keeps waiting
 * until button picks one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;

public class StartScreen : MonoBehaviour {

	void Start () {
		if(SceneManager.GetActiveScene().name=="PreLoad"){
			// Writes the stored value back, or 3 when the key is absent.
			PlayerPrefs.SetInt("Chances", PlayerPrefs.GetInt("Chances", 3));
			if(PlayerPrefs.HasKey("Language"))
			{
				load();
			}
			StartCoroutine(GO());
		}
	}

	public void button (string loc) {
	
		PlayerPrefs.SetString("Database", "DataBase-Organic_Reactions_"+loc+".db");
		PlayerPrefs.SetString("Language", loc);
		LocalizationManager.instance.LoadLocalizedText(loc+".json");
	
	}

	public void load(){
		PlayerPrefs.SetString("Database", "DataBase-Organic_Reactions_"+PlayerPrefs.GetString("Language")+".db");
		LocalizationManager.instance.LoadLocalizedText(PlayerPrefs.GetString("Language")+".json");

	}
	
	IEnumerator GO(){
		while(!LocalizationManager.instance.GetIsReady()){
		yield return null;
		}
		SceneManager.LoadScene("Start");
	}
}
