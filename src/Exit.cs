using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Pressing Escape or clicking the attached button leads to the same exit().
/// </summary>
public class Exit : MonoBehaviour {
    public static bool exitAllowed = true;
	// Use this for initialization
	void Start () {
        if (GetComponent<Button>()){
            GetComponent<Button>().onClick.AddListener(delegate(){exit();});
        }
    }
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape))
			exit();
	}

    public void exit(){
        // While exitAllowed is false nothing happens; otherwise other scenes return to build
        // index 1, and from scene 1 the app quits.
        if (!exitAllowed) return;
        if (SceneManager.GetActiveScene().buildIndex != 1){
            SceneManager.LoadScene(1);
        } else {
    		Application.Quit();           
        }
	}
}
