/*
 * Drives the options screens and keeps the player's choices in PlayerPrefs: sound under "Som", the
 * number of chances under "Chances", and the selected group ids as a JSON list under "Grupos". In
 * the "Grupos" scene, Start builds one toggle per group from the card database and switches on
 * those whose id is already stored. Each toggle then calls optionGrupos, which rewrites the stored
 * list and refreshes the card count and the Next button. The exact text {"Grupos":[]} means no
 * group is chosen, and next, check and countCards all compare against it. In the "ModoJogo" scene,
 * the stored chances decide which difficulty toggle starts on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleJSON;

public class Options : MonoBehaviour {

    public Toggle tSound;
    public List<Toggle> tGrupos;
    public Toggle tDificil, tNormal, tFacil, tTreino;
    public GameObject gPanel;
    public Text count;
    private DataServiceCard cards;
    public Toggle toggle;
    public Button bNext;
    public Color mainColor;

    void Start () {
        cards = new DataServiceCard(PlayerPrefs.GetString("Database"));
        tSound.isOn = PlayerPrefs.GetInt("Som", 1) == 1 ? true : false;
        Debug.Log(PlayerPrefs.GetString("Grupos"));
        if (SceneManager.GetActiveScene().name == "Grupos") {
            if (!PlayerPrefs.HasKey("Grupos"))PlayerPrefs.SetString("Grupos", @"{""Grupos"":[]}");
            JSONNode data;
            List<int> grupoAtivo = new List<int>();
            data = JSON.Parse(PlayerPrefs.GetString("Grupos"));
            for (int i = 0; i < data["Grupos"].Count; i++)grupoAtivo.Add(data["Grupos"][i]);
            foreach (Group group in cards.GetGroups()) {
                Toggle a = Instantiate(toggle, gPanel.transform);
                a.name = group.nome;
                a.GetComponentInChildren<Text>().text = group.nome;
                // isOn is set before the listener is added, so restoring the saved state does not
                // call optionGrupos and flip the stored list.
                a.isOn = grupoAtivo.Contains(group.id) ? true : false;
                // Each toggle passes its own group id and ignores the bool from the event, because
                // optionGrupos works out whether to add or remove.
                a.onValueChanged.AddListener((id) => optionGrupos(group.id));

                tGrupos.Add(a);
            }
            check();
            countCards();
        }
        if (SceneManager.GetActiveScene().name == "ModoJogo") {
            // 3 chances is easy, 2 normal, 1 hard and 0 training; any other value leaves all four
            // toggles as they are.
            switch (PlayerPrefs.GetInt("Chances")) {
                case 3:
                    tFacil.isOn = true;
                    break;
                case 2:
                    tNormal.isOn = true;
                    break;
                case 1:
                    tDificil.isOn = true;
                    break;
                case 0:
                    tTreino.isOn = true;
                    break;
            }
        }
    }

    public void optionSound() {
        PlayerPrefs.SetInt("Som", tSound.isOn ? 1 : 0);
    }

    /// <summary>
    /// Flips id in the stored list: an id already present is removed and an absent one is appended.
    /// With [2] stored, id 5 gives [2,5] and id 2 gives [].
    /// </summary>
    public void optionGrupos(int id) {
        List<int> grupoAtivo = new List<int>();

        JSONNode data = JSON.Parse(PlayerPrefs.GetString("Grupos"));
        
        for (int i = 0; i < data["Grupos"].Count; i++)grupoAtivo.Add(data["Grupos"][i]);

        if (grupoAtivo.Contains(id)) grupoAtivo.Remove(id);
        else grupoAtivo.Add(id);

        string ids = "["; //{"Grupos":[]}
        foreach (int grupo in grupoAtivo) ids += grupo + ",";
        // For an empty list the text is just "[", so nothing is cut and the result is "[]".
        if (ids[ids.Length - 1] == ',') ids = ids.Substring(0, ids.Length - 1);
        ids += "]";
        Debug.Log(ids);

        data["Grupos"] = JSON.Parse(ids);
        Debug.Log(data.ToString());
        // The compact ToString writes no spaces, so an empty selection is stored as exactly the
        // text that next, check and countCards compare against.
        PlayerPrefs.SetString("Grupos", data.ToString());
        
        countCards();
        check();
    }

    public void chancesFacil()
    {
        PlayerPrefs.SetInt("Chances", 3);
    }

    public void chancesNormal()
    {
        PlayerPrefs.SetInt("Chances", 2);
    }

    public void chancesDificil()
    {
        PlayerPrefs.SetInt("Chances", 1);
    }

    public void chancesTreinamento()
    {
        PlayerPrefs.SetInt("Chances", 0);
    }

    public void next() {
        if (PlayerPrefs.GetString("Grupos") != @"{""Grupos"":[]}") SceneManager.LoadScene("ModoJogo");
    }

    public void begin() {
        SceneManager.LoadScene((tTreino.isOn)? "Training": "Quiz");
    }

    void check() {
        if (PlayerPrefs.GetString("Grupos") == @"{""Grupos"":[]}") {
            bNext.image.color = Color.white;
            bNext.GetComponentInChildren<Text>().color = Color.black;
        }
        else {
            bNext.image.color = mainColor;
            bNext.GetComponentInChildren<Text>().color = Color.white;
        }
    }

    public void countCards() {
        try {
            int cont = 0;
            // With no group chosen the count stays 0 and no cards are fetched; otherwise every
            // card GetCards returns is counted.
            if (PlayerPrefs.GetString("Grupos") != @"{""Grupos"":[]}") {
                foreach (Card card in cards.GetCards()) {
                    cont++;
                }
            }
            count.text = string.Format(LocalizationManager.instance.GetLocalizedValue("bit_questions"), cont);
        }
        catch (System.NullReferenceException e) {
            Debug.Log(e);
        }
        
    }

}
