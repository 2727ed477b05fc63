/*
 * Runs a 30-question quiz. Start opens the card database named in PlayerPrefs and shows the first
 * card. CARD fills in the question and the four answer buttons, verify scores a tap and colors the
 * buttons, wait shows the intermission button, and ready advances pointer and calls CARD again.
 * pointer indexes correct and counts questions from 0 to 29, and after the last answer ready loads
 * the Grupos scene. OnGUI reads correct up to pointer to draw the progress strip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleJSON;

[RequireComponent(typeof(AudioSource))]
public class Training : MonoBehaviour {

	AudioSource som;
	public AudioClip failure, success;
	public List<Button> respostas = new List<Button>(4);
	public Text pergunta; // label da pergunta
	public Image imagem; // imagem do card
	public Sprite buttonSprite;

	public GameObject zoomLayer, quit;
	public Button zoomButton, intermition;
	public float timer;

	public bool[] correct = new bool[30];
	DataServiceCard cards;
	public List<int> order;
	public int pointer;
	public bool showResults;
	
	Card card; // dados da pergunta

	public Color buttonColor,red,green,bg;
	public Texture2D Tred,Tgreen;

	// iniciar os eventos do jogo
	void Start () {
		som = GetComponent<AudioSource>();
		cards = new DataServiceCard(PlayerPrefs.GetString("Database"));
		order = new List<int>();
		timer = Time.time;

		// The intermission button moves to the next question. It stays hidden until wait shows it
		// after an answer.
		intermition.onClick.AddListener(()=>{ready();});
		intermition.gameObject.SetActive(false);
		CARD(); 
	}

	// descoloca os eventos dos botoes e os distribui aleatoriamente
	void shuffle(){

		// Each pass moves a random button to the end of the list, so list order, not scene layout,
		// decides which button shows option a.
		for(int i=0;i<7;i++){
		int j = Random.Range (0, 4);
		var g = respostas [j];
		respostas.Remove (g);
		respostas.Add (g);
		}

		respostas [0].onClick.RemoveAllListeners();
		respostas [1].onClick.RemoveAllListeners();
		respostas [2].onClick.RemoveAllListeners();
		respostas [3].onClick.RemoveAllListeners();
	
		// Listeners are rebound by list position, so the button at index i reports i, and verify
		// turns that into the letter 'a'+i.
		respostas[0].onClick.AddListener(()=>{verify(0);});
		respostas[1].onClick.AddListener(()=>{verify(1);});
		respostas[2].onClick.AddListener(()=>{verify(2);});
		respostas[3].onClick.AddListener(()=>{verify(3);});
		
	}

	void log<T> (T log){
		print(log);
	}

	string loadAsset(string s){
		// Drops the last four characters, e.g. "img.png" becomes "img", because Resources.Load
		// takes paths without an extension; strings under four characters throw.
		return s.Substring(0,s.Length-4);
	}

	// carrega um pergunta aleatoriamente do banco de dados
	void CARD(){

		shuffle();
		
		// Only the first card yielded is used; if its id was already asked, CARD recurses to draw
		// again until an unused id comes up.
		foreach(Card c in cards.GetCards()){
		card = c;
		if(order.Contains(c.id)) CARD();
		else order.Add(c.id);
		break;
		}
		
		foreach(Button c in respostas){
		c.gameObject.SetActive(true);
		c.image.color = buttonColor;
		// GetComponentsInParent includes the button's own Image at index 0, so index 1 is the
		// nearest ancestor Image.
		c.GetComponentsInParent<Image>()[1].color = buttonColor;
		}
		
		log(card.grupo_id+" grupo\n"+card.nivel_id+" nivel\n");
		pergunta.text  = card.enunciado;
		

		if(Resources.Load(loadAsset(card.img_url))){
			imagem.transform.parent.gameObject.SetActive(true);
			Texture2D t = Resources.Load(loadAsset(card.img_url)) as Texture2D;
			
			Sprite m = Sprite.Create(t,new Rect(0,0,t.width,t.height),new Vector2(0.5f,0.5f),100.0f);
			imagem.sprite = m;
			// Square textures are stretched to twice the width, while other shapes keep unit
			// scale, with aspect preserved.
			if(t.width==t.height) imagem.transform.localScale = new Vector3(2,1,1);
			else imagem.transform.localScale = Vector3.one;
			imagem.preserveAspect = true;
		}else{ imagem.transform.localScale = Vector3.one; imagem.transform.parent.gameObject.SetActive(false); }

		for(int i=0;i<4;i++){
		respostas[i].GetComponentInChildren<Text>().text = card.getEnunciado(i);
		log (card.id);
		
		if(Resources.Load(loadAsset(card.getImagem(i)))){
			Texture2D t = Resources.Load(loadAsset(card.getImagem (i))) as Texture2D;
			Sprite m = Sprite.Create(t,new Rect(0,0,t.width,t.height),new Vector2(0.5f,0.5f),100.0f);
			respostas[i].GetComponent<Image>().sprite = m;
			if(t.width==t.height) respostas[i].GetComponent<Image>().transform.localScale = new Vector3(2,1,1);
			else respostas[i].GetComponent<Image>().transform.localScale = Vector3.one;
			respostas[i].GetComponent<Image>().preserveAspect = true;
			
		}else{
		   // Without an image, the button goes back to the plain sprite and stretches freely.
		   respostas[i].GetComponent<Image>().transform.localScale = Vector3.one;
		   respostas[i].GetComponent<Image>().sprite = buttonSprite;
		   respostas[i].GetComponent<Image>().preserveAspect = false;
		   }
		}
		
		// The answer letter maps to an index by subtracting 'a', so "a" gives 0 and "d" gives 3.
		log (card.getEnunciado (card.correta[0]-'a')+" "+card.correta.ToUpper());
	}

	// metodo da confirmação
	void verify(int i){
		foreach(Button b in respostas){
		b.image.color = bg;
		b.GetComponentsInParent<Image>()[1].color = bg;
		}

		// Answer index i maps to a letter, e.g. i = 2 gives "c", which is compared with the stored
		// answer string.
		correct[pointer] = card.correta == ((char)('a'+i)).ToString();

		if(card.correta == ((char)('a'+i)).ToString()){
			PlayerPrefs.SetInt("Progreso",PlayerPrefs.GetInt("Progreso")+1);

			respostas[i].image.color = green;
			respostas[i].GetComponentsInParent<Image>()[1].color = green;
			
			if(PlayerPrefs.GetInt("Som", 1)==1) som.PlayOneShot(success);
		}else{
			respostas[i].image.color = red;
			// On a miss, the correct button is also turned green so the player sees the answer.
			respostas[card.correta[0]-'a'].image.color = green;
			respostas[card.correta[0]-'a'].GetComponentsInParent<Image>()[1].color = green;
			respostas[i].GetComponentsInParent<Image>()[1].color = red;
			if(PlayerPrefs.GetInt("Som", 1)==1)som.PlayOneShot(failure);
		}

		wait();

	}

	void wait(){

		// Seeds an empty group list so the parse below always finds a Grupos array.
		if(!PlayerPrefs.HasKey("Grupos")) PlayerPrefs.SetString("Grupos","{\"Grupos\":[]}");

		JSONNode json;

		List<int> grupos = new List<int>();
		
		json = JSONNode.Parse(PlayerPrefs.GetString("Grupos"));

		for(int i=0;i<json["Grupos"].Count;i++){
			grupos.Add(json["Grupos"][i].AsInt);
		}

		int total = grupos.Count;
		int reais = 0;
		foreach(Group a in cards.GetGroups()) reais++;
		if(total==0) total = reais;

		string nomeg = " ";
		
		foreach(Group g in cards.GetLevel(card.nivel_id)){
			nomeg = g.nome;
			break;
		}

		intermition.gameObject.SetActive(true);

		// pointer 29 is the thirtieth question, so the intermission text becomes the localized
		// score built from the count of true entries in correct.
		if(pointer >= 29){
			int acertos=0;
			
			for(int i=0;i<30;i++)if(correct[i] == true)acertos++;
			intermition.GetComponentInChildren<Text>().text = string.Format(LocalizationManager.instance.GetLocalizedValue("bit_training"),acertos);
		}
		showResults =true;
	}

	void ready(){

	showResults = false;

	// Below 29 another question follows; otherwise the round is over and the Grupos scene loads.
	if(pointer < 29){
	intermition.gameObject.SetActive(false);
	pointer++;
	CARD();
	}
	else SceneManager.LoadScene("Grupos");
	}

	public void HelpParar(){
		PlayerPrefs.SetInt("Score",0);
		PlayerPrefs.SetInt("Time",0);
		SceneManager.LoadScene("Start");
	}

	public void exitPopup(){
		quit.gameObject.SetActive(true);
	}

	public void exitPopupOut(){
		quit.gameObject.SetActive(false);
	}

	public void zoom(){
		// Takes the third Image under zoomLayer, counting inactive ones. It only gets a sprite
		// when the question image exists, but the layer is shown either way.
		Image z = zoomLayer.GetComponentsInChildren<Image>(true)[2];
		if(Resources.Load(loadAsset(card.img_url))){
			z.gameObject.SetActive(true);
			Texture2D t = Resources.Load(loadAsset(card.img_url)) as Texture2D;
			Sprite m = Sprite.Create(t,new Rect(0,0,t.width,t.height),new Vector2(0.5f,0.5f),100.0f);
			z.sprite = m;
			z.preserveAspect = true;
		  }
		zoomLayer.gameObject.SetActive(true);
	}

	public void zoomOut(){
		zoomLayer.gameObject.SetActive(false);
	}

	// view de controle
	void OnGUI(){

		// Draws one box per answered question, green for right and red for wrong. Each slot is
		// 1/32 of the screen width and offset by one slot, so on a 640 px screen box i spans
		// 20+20i to 40+20i, 42 px tall at the bottom.
		for(int i=0;i<pointer;i++){
		GUI.skin.box.normal.background = correct[i] ? Tgreen : Tred;
		GUI.Box(new Rect((Screen.width*0.03125f)+((Screen.width*0.03125f)*i),Screen.height-42,Screen.width*0.03125f,42),string.Empty);
		}

	}
}
