/*
 * Each Space key press saves a screenshot to the persistent data folder, named from the scene name
 * and Time.fixedTime.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Snapshot : MonoBehaviour
{
	void Update(){
		if (Input.GetKeyDown(KeyCode.Space)){
            Debug.Log("Click");
            Application.CaptureScreenshot(Application.persistentDataPath + "/" + SceneManager.GetActiveScene().name + Time.fixedTime + ".png");
        }
    }
}
