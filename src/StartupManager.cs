/*
 * Waits on LocalizationManager, checking once per frame until it reports ready, then loads the
 * Start scene so no screen shows unloaded text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartupManager : MonoBehaviour
{
    // Use this for initialization
    IEnumerator Start()
    {
        while(!LocalizationManager.instance.GetIsReady())
        { 
            yield return null;
        }
        SceneManager.LoadScene("Start");
    }
}
