/*
 * Opens url through Application.OpenURL when the Button on this object is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class UrlButton : MonoBehaviour {

   
    public string url;


    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() => open());
    }

    void open()
    {
        Application.OpenURL(url);
    }

}
