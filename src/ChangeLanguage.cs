/*
 * Switches language: stores the database file name and language code built from the locale, starts
 * loading that locale's JSON text, and waits frame by frame until the manager is ready before
 * loading Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeLanguage : MonoBehaviour {

	public void button (string loc) {
		PlayerPrefs.SetString ("Database", "DataBase-Organic_Reactions_" + loc + ".db");
        PlayerPrefs.SetString ("Language", loc);
		LocalizationManager.instance.LoadLocalizedText(loc+".json");
		StartCoroutine(GO());
	}

	IEnumerator GO(){
		while(!LocalizationManager.instance.GetIsReady()){
			yield return null;
		}
		SceneManager.LoadScene("Start");
	}
}
