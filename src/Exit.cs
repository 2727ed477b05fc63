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
        // Other scenes return to build index 1; from scene 1, or when exitAllowed is false, the
        // app quits.
        if (SceneManager.GetActiveScene().buildIndex != 1 && exitAllowed){
            SceneManager.LoadScene(1);
        } else {
    		Application.Quit();           
        }
	}
}
