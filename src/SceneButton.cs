/*
 * Makes a button load the scene named in nomeCena; Start replaces the click event, dropping any
 * listeners set up earlier.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneButton : MonoBehaviour
{
    public Button BotaoBack;
    public string nomeCena = string.Empty;

    void Start(){
        BotaoBack.onClick = new Button.ButtonClickedEvent();
        BotaoBack.onClick.AddListener(() => Back());
    }

    private void Back(){
        SceneManager.LoadScene(nomeCena);
    }
}
