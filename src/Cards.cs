/*
 * Runs one quiz round, timed by Update, which counts down only while neither the loss overlay nor
 * the interval screen is up. CARD draws and shows a question, and verify judges a click. A right
 * answer goes through wait to the interval screen, whose click calls ready and then CARD again.
 * Progress, score, time and help counts live in PlayerPrefs, so sortLevel and finalScore read what
 * verify and the help handlers wrote. A wrong answer or a timeout shows the overlay, whose click
 * loads the Grupos scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.SceneManagement;
using System.Linq;

[RequireComponent (typeof (AudioSource))]
public class Cards : MonoBehaviour {
	private AudioSource som;
	public AudioClip failure;
	public AudioClip success;

	public Text pergunta;
	public Text progressao;
	public Text tempo;

	public Image clock;
	public Image imagem;
	public Sprite buttonSprite;

	/// <summary>
	/// List order matters: after shuffle, slot i shows option 'a'+i, so a button's index in this
	/// list decides which answer it gives.
	/// </summary>
	public List<Button> respostas = new List<Button>(4);

	public GameObject zoomLayer;
	public GameObject quit;

	public Button zoomButton;

	public Button HButton_pula;
	public Button HButton_metade;
	public Button HButton_universitarios;
	public Text HCount_pula;
	public Text HCount_metade;
	public Text HCount_universitarios;
	public Button HButton_parar;

	public Button sobreposition;
	public Button intermition;

    public float timer;

	private DataServiceCard cards;
    /// <summary>
    /// Ids of cards already shown this round, so CARD can skip repeats.
    /// </summary>
    public List<int> order;
	private Card card;

	/// <summary>
	/// Set by either answer-removing help and reset by CARD, so at most one of those two helps
	/// works per question.
	/// </summary>
	private bool usedHelp;
    private float timeLeft;
    /// <summary>
    /// Seconds spent on answered or skipped questions, summed for finalScore.
    /// </summary>
    private float timeSpend;
    private int difficulty;

	public Color mainColor;
	public Color buttonColor;
	public Color bg;

	public Color red;
	public Color green;

	// Use this for initialization
	void Start () {
        // Chances sets both the clock and the help stock: 0 gives 15 s and no helps, 1 gives 30 s
        // and one of each, 2 gives 45 s and two of each.
        difficulty = PlayerPrefs.GetInt("Chances");
        timeLeft = 15 + 15*difficulty;
		som = GetComponent<AudioSource>();

		cards = new DataServiceCard(PlayerPrefs.GetString("Database"));
        order = new List<int>();

        // Round start time; pararTempo measures the total from here.
        timer = Time.time;

		PlayerPrefs.SetInt("Score",0);
		PlayerPrefs.SetInt("Progreso", 0);

        PlayerPrefs.SetInt("help_pula",difficulty);
		PlayerPrefs.SetInt("help_metade",difficulty);
		PlayerPrefs.SetInt("help_universitarios",difficulty);

		HCount_universitarios.text = PlayerPrefs.GetInt("help_universitarios").ToString();
		HCount_metade.text = PlayerPrefs.GetInt("help_metade").ToString();
		HCount_pula.text = PlayerPrefs.GetInt("help_pula").ToString();

		HButton_pula.onClick.AddListener(delegate(){HelpPula();});
		HButton_metade.onClick.AddListener(delegate(){HelpMetade();});
		HButton_universitarios.onClick.AddListener(delegate(){HelpUniversitarios();});
		HButton_parar.onClick.AddListener(delegate(){HelpParar();});

		sobreposition.onClick.AddListener(delegate(){gameOver();});
		intermition.onClick.AddListener(delegate(){ready();});
		sobreposition.gameObject.SetActive(false);
		intermition.gameObject.SetActive(false);

		// With no helps, the help buttons start out marked as spent.
		HButton_pula.image.color = (difficulty == 0)?red:mainColor;
		HButton_metade.image.color = (difficulty == 0)?red:mainColor;
		HButton_universitarios.image.color = (difficulty == 0)?red:mainColor;

		CARD();

	}

	/// <summary>
	/// Sends a random button to the end seven times. Each slot is then rebound so that it calls
	/// verify with its new index. Expects exactly four buttons, since Random.Range(0,4) never
	/// returns 4.
	/// </summary>
	void shuffle() {
		for (int i = 0; i < 7; i++){
			int r = Random.Range(0,4);
			var val = respostas[r];
			respostas.Remove(val);
			respostas.Add(val);
		}
		// Clearing the old listeners keeps a moved button from also calling verify with its
		// previous index.
		respostas[0].onClick.RemoveAllListeners();
		respostas[1].onClick.RemoveAllListeners();
		respostas[2].onClick.RemoveAllListeners();
		respostas[3].onClick.RemoveAllListeners();

		respostas[0].onClick.AddListener(delegate(){verify(0);});
		respostas[1].onClick.AddListener(delegate(){verify(1);});
		respostas[2].onClick.AddListener(delegate(){verify(2);});
		respostas[3].onClick.AddListener(delegate(){verify(3);});
	}
	
	// Update is called once per frame
	void Update () {
		// Timeout: clears progress and score, greys every answer, greens the right one and shows
		// the overlay. Setting timeLeft to 0 stops this from repeating, because neither branch
		// runs at exactly 0.
		if(timeLeft < 0){
            timeLeft = 0;
			PlayerPrefs.SetInt("Progreso", 0);
            PlayerPrefs.SetInt("Score",0);
			foreach (Button i in respostas){
				i.image.color = bg;
				i.GetComponentsInParent<Image>()[1].color = bg;
			}
			respostas[card.correta[0]-'a'].image.color = green;
			respostas[card.correta[0]-'a'].GetComponentsInParent<Image>()[1].color = green;
            log("Time Over");
			if (PlayerPrefs.GetInt("Som",1) == 1){
				som.PlayOneShot(failure);
			}
			sobreposition.gameObject.SetActive(true);
			
		} else if (timeLeft > 0 && !sobreposition.gameObject.activeInHierarchy && !intermition.gameObject.activeInHierarchy){
            timeLeft -= Time.deltaTime;
            clock.fillAmount = timeLeft/(15+15*difficulty);
            // The hue is timeLeft over three times the full time, so it runs from 1/3 (green) down
            // to 0 (red). For example, 10 s left of 30 gives 10/90, about 0.11, which is orange.
            clock.color = Color.HSVToRGB(timeLeft/(45+45*difficulty),1,1);
			tempo.text = ((int)timeLeft).ToString();
		}
	}

	void log <T>(T log){
		Debug.Log(log);
	}

	/// <summary>
	/// Drops the last four characters, so "foto.png" becomes "foto", the extension-free path
	/// Resources.Load takes; names shorter than four characters throw.
	/// </summary>
	string loadAsset(string s){
        return s.Substring(0, s.Length-4);
	}

	/// <summary>
	/// Shuffles, clears the help lock, then takes the first card the database returns for the
	/// current level. On a repeated id it recurses, and afterwards the outer call goes on showing
	/// whatever card the inner call left in the card field.
	/// </summary>
	void CARD(){
		shuffle();
		usedHelp = false;
		foreach (Card i in cards.GetCards(sortLevel())){ 
            card = i;
            if(order.Contains(i.id)){
                CARD();
            } else{
			    order.Add(i.id);
            }
			break;
        }

		// Brings back answer frames a help had hidden and restores their colors.
		foreach(Button i in respostas){
			i.gameObject.transform.parent.gameObject.SetActive(true);
			i.image.color = buttonColor;
			i.GetComponentsInParent<Image>()[1].color = buttonColor;
		}
		log(card.grupo_id+" grupo\n"+ card.nivel_id +" nivel\n");
		pergunta.text = card.enunciado;
		// Progreso counts from 0, so it is shown one-based out of 15.
		progressao.text = (PlayerPrefs.GetInt("Progreso") + 1)+"/15";
		//ARRUMAR IMAGEM
		if (Resources.Load(loadAsset(card.img_url)) != null){
			imagem.transform.parent.gameObject.SetActive(true);
			Texture2D img = Resources.Load(loadAsset(card.img_url)) as Texture2D;
			Sprite tmp = Sprite.Create(img,new Rect(0,0,img.width,img.height), new Vector2(0.5f, 0.5f), 100.0f);
			imagem.sprite = tmp;
            // Square pictures are stretched to double width; all others keep unit scale.
            if (img.width == img.height){
                imagem.transform.localScale = new Vector3(2,1,1);
            } else {
                imagem.transform.localScale = Vector3.one;
            }
			imagem.preserveAspect = true;

		} else {
			// Without a picture, the frame is hidden and its scale reset.
			imagem.transform.localScale = Vector3.one;
			imagem.transform.parent.gameObject.SetActive(false);
		}
		//ARRUMAR OS BOTOES
		for (int i = 0; i < 4; i++){
			respostas[i].GetComponentInChildren<Text>().text = card.getEnunciado(i);
            log(card.id);
			// An option's picture replaces the button sprite; otherwise the plain sprite comes
			// back, undoing any picture from an earlier card.
			if (Resources.Load(loadAsset(card.getImagem(i))) != null){
				Texture2D img = Resources.Load(loadAsset(card.getImagem(i))) as Texture2D;
				Sprite tmp = Sprite.Create(img,new Rect(0,0,img.width,img.height), new Vector2(0.5f, 0.5f), 100.0f);
				respostas[i].GetComponent<Image>().sprite = tmp;
                if (img.width == img.height){
                    respostas[i].GetComponent<Image>().transform.localScale = new Vector3(2,1,1);
                } else {
                    respostas[i].GetComponent<Image>().transform.localScale = Vector3.one;
                }
				respostas[i].GetComponent<Image>().preserveAspect = true;
			} else {
				respostas[i].GetComponent<Image>().transform.localScale = Vector3.one;
				respostas[i].GetComponent<Image>().sprite = buttonSprite;
				respostas[i].GetComponent<Image>().preserveAspect = false;
			}
		}
		log(card.getEnunciado(card.correta[0]-'a') + " " + card.correta.ToUpper());
	}

	/// <summary>
	/// Greys only the answers still visible, then branches. A right answer adds this question's
	/// elapsed time to timeSpend, raises progress, plays the success sound and calls wait. On the
	/// 15th question (progress 14), it first stops the clock, scores the round and loads Cadastro.
	/// </summary>
	void verify(int i){
		foreach(Button j in respostas){
			if (j.gameObject.transform.parent.gameObject.activeSelf){
				j.image.color = bg;
				j.GetComponentsInParent<Image>()[1].color = bg;
			} 
		}
		if (card.correta == ((char)('a'+i)).ToString()) {
			timeSpend += (15 + 15*difficulty) - timeLeft;
			if (PlayerPrefs.GetInt("Progreso") >= 14){ 
				pararTempo();
				finalScore();
				SceneManager.LoadScene("Cadastro");
			}
			PlayerPrefs.SetInt("Progreso",PlayerPrefs.GetInt("Progreso")+1);
			respostas[i].image.color = green;
			respostas[i].GetComponentsInParent<Image>()[1].color = green;
            if (PlayerPrefs.GetInt("Som",1) == 1){
                som.PlayOneShot(success);
            }
            wait();
		} else {
			// A wrong answer resets progress and score, greens the right option, reds the chosen
			// one, then shows the overlay.
			PlayerPrefs.SetInt("Progreso", 0);
			PlayerPrefs.SetInt("Score",0);
			respostas[card.correta[0]-'a'].image.color = green;
			respostas[card.correta[0]-'a'].GetComponentsInParent<Image>()[1].color = green;
			respostas[i].image.color = red;
			respostas[i].GetComponentsInParent<Image>()[1].color = red;
			if (PlayerPrefs.GetInt("Som",1) == 1){
				som.PlayOneShot(failure);
			}
			PlayerPrefs.SetInt("Progreso", 0);
			sobreposition.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Sorts the level ids ascending. Progress 0 to 5 picks the lowest, 6 to 10 the second and 11
	/// up the third, so at least three levels must exist.
	/// </summary>
	int sortLevel(){
        List<int> levels = new List<int>();
        foreach (Group i in cards.GetLevels()){
            levels.Add(i.id);
        }
        levels.Sort();
		if (PlayerPrefs.GetInt("Progreso") <= 5){
			return levels[0];
		} else if  (PlayerPrefs.GetInt("Progreso") <= 10){ 
			return levels[1];
		} else {
            return levels[2];
        }
	}

	//SYSTEM HELPS
	//pular pergunta
	void HelpPula(){
		//ve se o botao ainda pode ser pressionado
		if(PlayerPrefs.GetInt("help_pula") != 0){
			//dminui o total de ajudas no display da ajuda
			PlayerPrefs.SetInt("help_pula",PlayerPrefs.GetInt("help_pula")-1);
			HCount_pula.text = PlayerPrefs.GetInt("help_pula").ToString();
			// Time used on a skipped question still counts toward timeSpend.
			timeSpend += (15 + 15*difficulty) - timeLeft;
			//reseta o cronometro 
			timeLeft = 15 + 15*difficulty;
			//muda a pergunta
			CARD();
		} 
		//se o botao nao pode ser pressionado, mude a cor para vermelho
		if (PlayerPrefs.GetInt("help_pula") == 0){ 
			HButton_pula.image.color = Color.red; 
			HButton_pula.GetComponentInChildren<Text>().color = Color.black;
		}
	}
	//metade das respostas
	void HelpMetade(){
		int s = 0;
		//verifica se ja usou em outra pergunta ou nao e se o botao ainda tem usos
		if(!usedHelp && PlayerPrefs.GetInt("help_metade") != 0){
			usedHelp = true;
			//diminui o total de ajudas na ajuda
			PlayerPrefs.SetInt("help_metade",PlayerPrefs.GetInt("help_metade")-1);
			HCount_metade.text = PlayerPrefs.GetInt("help_metade").ToString();
			//apaga duas respostas erradas
			for (int i = 0; i < 2;i++){
				int p = Random.Range(0,3);
				if (card.correta == ((char)('a'+p)).ToString() || (i == 1 && p == s)){
					i--;
				} else {
					respostas[p].gameObject.transform.parent.gameObject.SetActive(false);
					s = p;
				}
				
			}
		} 
		//caso o botao nao possa usado mudar cor
		if (PlayerPrefs.GetInt("help_metade") == 0){ 
			HButton_metade.image.color = Color.red;
			HButton_metade.GetComponentInChildren<Text>().color = Color.black;
		}
	}
	//universitarios ajudam
	void HelpUniversitarios(){
		//verifica se ja usou em outra pergunta ou nao e se o botao ainda tem usos
		if(!usedHelp && PlayerPrefs.GetInt("help_universitarios") != 0){
			usedHelp = true;
			//diminui os usos
			PlayerPrefs.SetInt("help_universitarios",PlayerPrefs.GetInt("help_universitarios")-1);
			HCount_universitarios.text = PlayerPrefs.GetInt("help_universitarios").ToString();
			//apaga uma resposta errada
			for (int i = 0; i < 1;i++){
				int p = Random.Range(0,3);
				if (card.correta == ((char)('a'+p)).ToString()){
					i--;
				} else {
					respostas[p].gameObject.transform.parent.gameObject.SetActive(false);
				}
				
			}
		} 
		//caso o botao nao possa usado mudar cor
		if (PlayerPrefs.GetInt("help_universitarios") == 0){ 
			HButton_universitarios.image.color = Color.red;
			HButton_universitarios.GetComponentInChildren<Text>().color = Color.black;
		}
	}
	//sair do jogo
	void HelpParar(){
		//zera o score e o tempo
		PlayerPrefs.SetInt("Score",0);
		PlayerPrefs.SetInt("Time",0);
		//trocar a cena
		SceneManager.LoadScene("Start");
	}

	//metodos relacionados com o tempo e a pontuacao
	void pararTempo(){
		// Stores the round length in hundredths of a second, so 95.5 s becomes 9550.
		PlayerPrefs.SetInt("Time",(int)((Time.time - timer)*100));
	}

    void finalScore(){
        int score = 100000;
        // Seeds "Grupos" with an empty JSON list when the key is absent.
        if (!PlayerPrefs.HasKey("Grupos")) {
            PlayerPrefs.SetString("Grupos", "{\"Grupos\":[]}");
        }

        JSONNode data;
        var grupos = new List<int> ();
        data = JSON.Parse (PlayerPrefs.GetString ("Grupos"));
        for (int i = 0; i < data["Grupos"].Count; i++) {
            grupos.Add (data["Grupos"][i]);
        }
        int grupoCont = grupos.Count;
        int count = cards.GetGroups().Count();
        // An empty group list counts as all groups, giving the full multiplier.
        if (grupoCont == 0) {
            grupoCont = count;
        }
        // Helps used, found as three times Chances minus the uses left.
        int help = PlayerPrefs.GetInt("Chances")*3 - PlayerPrefs.GetInt("help_pula") - PlayerPrefs.GetInt("help_metade") - PlayerPrefs.GetInt("help_universitarios");
        score -= 50*(int)timeSpend;
        score -= 5000*help;
        // Example: Chances 1, timeSpend 120, two helps used and 2 of 4 groups give 100000 − 6000 −
        // 10000 = 84000, then 84000 × 0.5 = 42000.
        score = (int)(score*(grupoCont/(float)count));
        PlayerPrefs.SetInt("Score",score);
    }


	//reinicia o tempo e mostra a tela de intervalo
	void wait() {
        // The clock is refilled before the interval screen appears, so the next question starts
        // full.
        timeLeft = 15 + 15*difficulty;
        if (!PlayerPrefs.HasKey("Grupos")) {
            PlayerPrefs.SetString("Grupos", "{\"Grupos\":[]}");
        }

        JSONNode data;
        var grupos = new List<int> ();
        data = JSON.Parse (PlayerPrefs.GetString ("Grupos"));
        for (int i = 0; i < data["Grupos"].Count; i++) {
            grupos.Add (data["Grupos"][i]);
        }
        int grupoCont = grupos.Count;
        int count = cards.GetGroups().Count();
        if (grupoCont == 0) {
            grupoCont = count;
        }

        string di = " ";
        // When progress is a multiple of 5, this looks up the level after the card's own;
        // otherwise it looks up the card's level. It falls back to "Final" when none is found.
        foreach (Group g in cards.GetLevel(card.nivel_id + ((PlayerPrefs.GetInt("Progreso")%5==0)?1:0))) {
            di = g.nome;
            break;
        }
        if (di == " ") {
            di = "Final";
        }
		intermition.gameObject.SetActive(true);
	}

	void ready() {
		intermition.gameObject.SetActive(false);		
		CARD();
	}

	public void exitPopup(){
		quit.gameObject.SetActive(true);
	}

	public void exitPopupOut(){
		quit.gameObject.SetActive(false);
	}

	//metodos do zoom da imagem
	public void zoom(){
		// Relies on the child order under zoomLayer: the third Image found, inactive ones included
		// as the layer is closed, receives the picture.
		Image zImage = zoomLayer.GetComponentsInChildren<Image>(true)[2];
		if (Resources.Load(loadAsset(card.img_url)) != null){ 
			zImage.gameObject.SetActive(true);
			Texture2D img = Resources.Load(loadAsset(card.img_url)) as Texture2D;
			Sprite tmp = Sprite.Create(img,new Rect(0,0,img.width,img.height), new Vector2(0.5f, 0.5f), 100.0f);
			zImage.sprite = tmp;
			zImage.preserveAspect = true;

		} 
		// The layer opens even when the card has no picture.
		zoomLayer.gameObject.SetActive(true);
	}

	public void zoomOut(){
		zoomLayer.gameObject.SetActive(false);
	}


    //funcao que serve para quando o jogador perder:
    //volta para a cena de grupos
    void gameOver(){
        // Hides the overlay before leaving for the Grupos scene.
        sobreposition.gameObject.SetActive(false);
        SceneManager.LoadScene("Grupos");
    }
}
