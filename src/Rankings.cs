/*
 * Shows the result of the last game and three leaderboards, one per difficulty, and uploads new
 * scores. Start fills the score labels and the saved name, institute and country, then runs GET.
 * When the server answers, GET first replays the uploads queued in DataBaseSend.db, then downloads
 * each difficulty's entries into DataBaseGet.db and prints them from there. When the server does
 * not answer, GET prints what DataBaseGet.db already holds. The send button runs POST, which
 * probes the server and then either uploads the result or stores it in both databases for later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;

public class Rankings : MonoBehaviour
{

    public Text timming;
    public Text score;
    [Space]
    public Text[] ranking;
    public Button[] selectRanking;
    [Space]
    public Text error;
    public InputField inputName;
    public InputField inputInstitute;
    public InputField inputCountry;
    public Button sendButton;
    public Button refreshButton;
    /// <summary>
    /// Queue of results still to upload; a successful GET replays and removes them.
    /// </summary>
    private DataServiceRanking sendDb;
    /// <summary>
    /// Local copy of the downloaded leaderboards, printed when the server can't be reached.
    /// </summary>
    private DataServiceRanking getDb;
    public Color mainColor;
    public Image gear;
    // The ranking server's address.
    public string serverUrl = "https://quiz-api.example/api.php/SayMyName";

    void Start () {
        sendDb = new DataServiceRanking("DataBaseSend.db");
        getDb = new DataServiceRanking("DataBaseGet.db");
        drawScore();
        inputName.text = PlayerPrefs.GetString("LastUser");
        inputInstitute.text = PlayerPrefs.GetString("LastInstitute");
        inputCountry.text = PlayerPrefs.GetString("LastCountry");

        sendButton.onClick.AddListener(() => Sender());
        refreshButton.onClick.AddListener(() => Refresher());

        StartCoroutine(GET());
        log(PlayerPrefs.GetInt("Time") + " no PlayerPrefs");
        // The difficulty sent to the server is 4 - Chances, and tab j shows difficulty j + 1, so
        // tab 3 - Chances is the one just played: 3 chances (easy) opens tab 0 and 1 chance (hard)
        // opens tab 2.
        SelectRanking(3- PlayerPrefs.GetInt("Chances"));
    }

    void Update(){
        // Spins the gear at 15 degrees per second, whatever the frame rate.
        if (gear != null) gear.transform.Rotate(Vector3.back * Time.deltaTime * 15);
    }

    void log(string log){
        Debug.Log(log);
    }

    void drawScore() {
        int tot = PlayerPrefs.GetInt("Time");
        score.text = string.Format(LocalizationManager.instance.GetLocalizedValue("bit_points"), PlayerPrefs.GetInt("Score", 0));
        // Time is kept in hundredths of a second and shown with a trailing 0 as milliseconds:
        // 12345 gives 2min 03s 450ms.
        timming.text = string.Format("{0:0}min {1:00}s {2:00}0ms", Mathf.Floor(tot / 6000), ((tot % 6000 - tot % 100) / 100), tot % 100);
    }

    void Sender(){
        // All three fields and a non-zero time and score are required, so once POST has deleted
        // Score this check blocks sending the same result again.
        if (inputName.text != string.Empty && inputInstitute.text != string.Empty && inputCountry.text != string.Empty && PlayerPrefs.GetInt("Time") != 0 && PlayerPrefs.GetInt("Score")!=0) {
            PlayerPrefs.SetString("LastUser", inputName.text);
            PlayerPrefs.SetString("LastInstitute", inputInstitute.text);
            PlayerPrefs.SetString("LastCountry", inputCountry.text);
            StartCoroutine(POST());
        }
    }

    void Refresher() {
        StartCoroutine(GET());
    }

    public void SelectRanking(int n) {
        foreach (Button b in selectRanking) {
            b.image.color = mainColor;
            b.GetComponentInChildren<Text>().color = Color.white;
        }
        foreach (Text b in ranking) {
            b.GetComponent<Text>().enabled = false;
        }
        selectRanking[n].image.color = Color.white;
        selectRanking[n].GetComponentInChildren<Text>().color = Color.black;
        ranking[n].GetComponent<Text>().enabled = true;
    }

    IEnumerator POST() {
        log("Started Post");
        if (gear != null) {
            gear.gameObject.SetActive(true);
            Exit.exitAllowed = false;
        }
        // This first plain request only checks whether the server can be reached.
        WWW request = new WWW(serverUrl);
        yield return request;

        if (request.error != null) {
            log("Connection Error POST");
            // Offline: the result is queued in sendDb for a later upload and also added to getDb,
            // so the offline leaderboards include it.
            sendDb.CreateRanking(inputName.text,inputInstitute.text,inputCountry.text,PlayerPrefs.GetInt("Score"),PlayerPrefs.GetInt("Time"), 4 - PlayerPrefs.GetInt("Chances"));
            getDb.CreateRanking(inputName.text, inputInstitute.text, inputCountry.text, PlayerPrefs.GetInt("Score"), PlayerPrefs.GetInt("Time"), 4 - PlayerPrefs.GetInt("Chances"));
            // Time is zeroed before drawScore, so the time label shows 0min 00s 000ms while the
            // score label still shows the points; Score is deleted only afterwards.
            PlayerPrefs.SetInt("Time", 0);
            drawScore();
            PlayerPrefs.DeleteKey("Score");
            if (gear != null) {
                gear.gameObject.SetActive(false);
                Exit.exitAllowed = true;
            }
            log("Saved Post");
        }
        else {
            WWWForm form = new WWWForm();
            form.AddField("user", inputName.text);
            form.AddField("institute", inputInstitute.text);
            form.AddField("country", inputCountry.text);
            form.AddField("Score", PlayerPrefs.GetInt("Score"));
            form.AddField("Time", PlayerPrefs.GetInt("Time"));
            form.AddField("Dificulty", 4- PlayerPrefs.GetInt("Chances"));
            // points keeps the score because the key is deleted before the upload, and the
            // fallback below still needs the value.
            int points = PlayerPrefs.GetInt("Score");
            PlayerPrefs.DeleteKey("Score");
            request = new WWW(serverUrl, form);
            yield return request;
            // A refused upload waits in DataBaseSend, as an offline one does.
            if (request.error != null) sendDb.CreateRanking(inputName.text, inputInstitute.text, inputCountry.text, points, PlayerPrefs.GetInt("Time"), 4 - PlayerPrefs.GetInt("Chances"));
            // The boards are refreshed whether or not the upload was accepted.
            StartCoroutine(GET());
            if (gear != null) {
                gear.gameObject.SetActive(false);
                Exit.exitAllowed = true;
            }
            log("Posted");
        }
    }

    /// <summary>
    /// Replays one saved upload with no UI changes. If the probe or the upload fails, the result
    /// goes back to DataBaseSend, and no GET is started that would replay it at once.
    /// </summary>
    IEnumerator POST(string user,string institute, string country, int score, int time,int dificulty)
    {
        log("Started Saved Post");
        WWW request = new WWW(serverUrl);
        yield return request;

        if (request.error != null) {
            log("Connection Error While Uploading Saved");
            sendDb.CreateRanking(user, institute, country, score, time, dificulty);
        }
        else {
            WWWForm form = new WWWForm();
            form.AddField("user", user);
            form.AddField("institute", institute);
            form.AddField("country", country);
            form.AddField("Score", score);
            form.AddField("Time", time);
            form.AddField("Dificulty", dificulty);
            request = new WWW(serverUrl, form);
            yield return request;
            if (request.error != null) {
                sendDb.CreateRanking(user, institute, country, score, time, dificulty);
                yield break;
            }
            StartCoroutine(GET());
            log("Posted Save");
        }
    }

    IEnumerator GET() {
        log("Started Get");
        drawScore();
        WWW request = new WWW(serverUrl);
        log("Esperando retorno");
        yield return request;
        // Offline: each of the three tabs is rebuilt from getDb, tab j holding difficulty j + 1 in
        // the order GetRanking returns.
        if (request.error != null) {
            log("tokenRequest request has error");
            //Button = Dificuldade 1;2;3
            for (int j = 0; j < 3; j++){
                IEnumerable<Ranking> enm = getDb.GetRanking(j+1);
                log("Connection Error GET");
                ranking[j].text = string.Empty;
                int i = 0;
                foreach (Ranking rankPrint in enm) {
                    i++;
                    ranking[j].text += i + ":" + rankPrint.ToString() + "\n";
                }
            }
            log("Gotcha Offline");
        }
        else {
            log("tokenRequest request is good");
            // This branch runs only after the probe succeeded, so the queued uploads are replayed
            // now.
            IEnumerable<Ranking> PendentUploads = sendDb.GetRanking();
            log(sendDb.Count().ToString());
            foreach (Ranking r in PendentUploads) {
                StartCoroutine(POST(r.user, r.institute, r.country, r.Score, r.Time, r.Dificulty));
                // The record leaves DataBaseSend as soon as its upload coroutine is started, not
                // when that upload finishes; a failed upload puts it back.
                sendDb.RemoveRanking(r.id);
            }
            for (int j = 0; j < 3; j++) {
                // For each difficulty, asks for entries sorted by Score descending and then by
                // Time, with page 1,10 and a Dificulty filter equal to j + 1.
                string url = string.Format(serverUrl + "?transform=1&order[]=Score,desc&order[]=Time&page=1,10&filter=Dificulty,eq,{0}" ,(j+1));
                request = new WWW(url);
                // The three downloads run one after another, each waiting here for its response.
                yield return request;
                string rank = request.text;
                // A "Not found" or HTML body means no JSON arrived. A fresh GET is started in place
                // of this one, which stops before the cache is touched again.
                if (rank.Contains("Not found") || rank.Contains("<html>")) { //Json não carregado 404
                    log("Retrying Get");
                    StartCoroutine(GET());
                    yield break;
                }
                else {
                    log(rank);
                    JSONNode jsonNode = JSON.Parse(rank);
                    log(rank);
                    // CreateDB is called only when j is 0, so it runs before any of the three
                    // downloads is stored.
                    if (j == 0) getDb.CreateDB();

                    ranking[j].text = string.Empty;
                    // Fields pass through JSONNode's implicit conversions: a missing key gives a
                    // null string or 0, and numbers sent as text still convert.
                    for (int i = 0; i < jsonNode["SayMyName"].Count; i++)
                        getDb.CreateRanking(jsonNode["SayMyName"][i]["user"], jsonNode["SayMyName"][i]["institute"], jsonNode["SayMyName"][i]["country"], jsonNode["SayMyName"][i]["Score"], jsonNode["SayMyName"][i]["Time"], jsonNode["SayMyName"][i]["Dificulty"]);

                    int pos = 0;
                    // The tab is printed from getDb rather than from the JSON, so the online and
                    // offline views use the same GetRanking order.
                    IEnumerable<Ranking> enm = getDb.GetRanking(j+1);
                    foreach (Ranking rankPrint in enm) {
                        pos++;
                        ranking[j].text += pos + ": " + rankPrint.ToString() + "\n";
                    }
                    log("Gotcha‼");
                }
            }
        }
    }
}
