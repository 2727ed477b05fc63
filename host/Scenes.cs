// The host example's scenes: each one built in code with just the objects that its scripts'
// public fields name, wired as Unity's Inspector would, plus an Exit object for Escape.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene's objects in code, and the scripts read the fields set here. Host's click,
/// toggle and type commands find objects by name, so renaming an object here changes the name those
/// commands must use.
/// </summary>
static class Scenes
{
	/// <summary>
	/// Host sets this before boot. When it is null, Cadastro leaves Rankings.serverUrl as the
	/// script has it.
	/// </summary>
	internal static string serverUrl;
	/// <summary>
	/// Buttons take main as their colour. Host prints a button's colour as hex from truncated
	/// channels, so main (0.1, 0.4, 0.7) becomes 25, 102, 178 and shows as #1966B2.
	/// </summary>
	static readonly Color main = new Color(0.1f, 0.4f, 0.7f), light = new Color(0.9f, 0.9f, 0.9f), grey = new Color(0.5f, 0.5f, 0.5f);
	static readonly Color red = new Color(0.8f, 0.2f, 0.2f), green = new Color(0.2f, 0.7f, 0.3f);

	// Build order: 0 PreLoad, 1 Start, 2 Grupos, 3 ModoJogo, 4 Quiz, 5 Training, 6 Cadastro.
	internal static List<(string, Action)> BuildOrder()
	{
		// A scene's place in this list is its build index, so the order must match the comment
		// above. Host boots index 0, which is PreLoad.
		return new List<(string, Action)> { ("PreLoad", PreLoad), ("Start", Start), ("Grupos", Grupos), ("ModoJogo", ModoJogo), ("Quiz", Quiz), ("Training", Training), ("Cadastro", Cadastro) };
	}

	static GameObject Object(string name, Transform parent = null, bool active = true)
	{
		GameObject g = new GameObject(name);
		// Setting the parent after construction moves the object off the scene's roots and into
		// the parent's children. With null it stays a root, because the setter removes it and adds
		// it again.
		g.transform.parent = parent;
		// An inactive object hides its whole subtree, because activeInHierarchy checks every
		// ancestor. Host's Find and Print skip such objects.
		g.SetActive(active);
		return g;
	}

	static T Add<T>(string name, Transform parent = null) where T : Component { return Object(name, parent).AddComponent<T>(); }

	static Text Label(string name, string text = "", Transform parent = null)
	{
		Text t = Add<Text>(name, parent);
		t.text = text;
		return t;
	}

	static void Localized(Text text, string key) { text.gameObject.AddComponent<LocalizedText>().key = key; }

	static Button Button(string name, string label, Action onClick = null, Transform parent = null)
	{
		GameObject g = Object(name, parent);
		// The button's own Image holds the colour that Print shows. The label is a child named
		// Label, whose text Print puts on the button's line.
		g.AddComponent<Image>().color = main;
		Button b = g.AddComponent<Button>();
		Label("Label", label, g.transform);
		if (onClick != null) b.onClick.AddListener(onClick);
		return b;
	}

	static Toggle Toggle(string name, string label, Action onChange = null, Transform parent = null)
	{
		Toggle t = Add<Toggle>(name, parent);
		Label("Label", label, t.transform);
		// The new isOn value is dropped, because onChange takes no argument.
		if (onChange != null) t.onValueChanged.AddListener(on => onChange());
		return t;
	}

	static Button SceneButton(string name, string label, string scene)
	{
		Button b = Button(name, label);
		// SceneButton gets its button and target scene through its BotaoBack and nomeCena fields,
		// as the Inspector would set them.
		SceneButton s = b.gameObject.AddComponent<SceneButton>();
		s.BotaoBack = b;
		s.nomeCena = scene;
		return b;
	}

	// Escape, and Space for a screenshot; on Start the Exit object is also the quit button.
	static void Exit(bool button = false)
	{
		(button ? Button("Exit", "Exit").gameObject : Object("Exit")).AddComponent<Exit>();
		// Every scene built here ends with Exit, so each one gets a Snapshot object.
		Add<Snapshot>("Snapshot");
	}

	static void PreLoad()
	{
		// Only PreLoad makes a LocalizationManager. Its Awake keeps it across loads, so the
		// LocalizedText keys of later scenes are read through that one instance.
		Add<LocalizationManager>("LocalizationManager");
		StartScreen s = Add<StartScreen>("StartScreen");
		Button("pt", "Português", () => s.button("pt"));
		Button("en", "English", () => s.button("en"));
		Exit();
	}

	static void Start()
	{
		// The title starts empty and takes its text from the key given to LocalizedText.
		Localized(Label("Title"), "title");
		// The label starts empty and is filled through the play key. GetComponentInChildren
		// reaches the button's Label child.
		Localized(SceneButton("Play", "", "Grupos").GetComponentInChildren<Text>(), "play");
		ChangeLanguage c = Add<ChangeLanguage>("ChangeLanguage");
		Button("pt", "Português", () => c.button("pt"));
		Button("en", "English", () => c.button("en"));
		// No listener is added here; UrlButton is only given the address.
		Button("Site", "Site").gameObject.AddComponent<UrlButton>().url = "https://en.wikipedia.org/wiki/Organic_reaction";
		Exit(true);
	}

	static void Grupos()
	{
		Localized(Label("Title"), "groups");
		Options o = Add<Options>("Options");
		o.tSound = Toggle("Sound", "Sound", () => o.optionSound());
		o.gPanel = Object("Groups");
		// The prefab of a group's toggle, kept out of sight.
		o.toggle = Toggle("Group", "", null, Object("Prefabs", null, false).transform);
		o.tGrupos = new List<Toggle>();
		o.count = Label("Count");
		o.bNext = Button("Next", "Next", o.next);
		o.mainColor = main;
		SceneButton("Back", "Back", "Start");
		Exit();
	}

	static void ModoJogo()
	{
		Localized(Label("Title"), "mode");
		Options o = Add<Options>("Options");
		o.tSound = Toggle("Sound", "Sound", () => o.optionSound());
		ToggleGroup modes = Add<ToggleGroup>("Modes");
		o.tFacil = Toggle("Facil", "Fácil", o.chancesFacil, modes.transform);
		o.tNormal = Toggle("Normal", "Normal", o.chancesNormal, modes.transform);
		o.tDificil = Toggle("Dificil", "Difícil", o.chancesDificil, modes.transform);
		o.tTreino = Toggle("Treino", "Treino", o.chancesTreinamento, modes.transform);
		// This runs after all four toggles exist. It finds them in creation order (Facil, Normal,
		// Dificil, Treino) and puts each one in the same ToggleGroup. Their Label children carry
		// Text, not Toggle, so they are not picked up.
		foreach (Toggle t in modes.gameObject.GetComponentsInChildren<Toggle>()) t.group = modes;
		Button("Begin", "Begin", o.begin);
		SceneButton("Back", "Back", "Grupos");
		Exit();
	}

	// The question's picture inside its frame.
	static Image Picture() { return Add<Image>("Picture", Add<Image>("PictureFrame").transform); }

	/// <summary>
	/// The stub's Sprite.Create takes the texture's name, so where Print lists pictures, an Image
	/// with this sprite shows as picture button.
	/// </summary>
	static Sprite ButtonSprite() { return Sprite.Create(new Texture2D(1, 1) { name = "button" }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100); }

	// Each answer button sits in a frame whose Image is recoloured with it.
	static List<Button> Answers()
	{
		List<Button> answers = new List<Button>();
		// This makes Answer1 to Answer4, each under its own root FrameN that holds an Image.
		// respostas keeps them in that order, with index 0 for Answer1.
		for (int i = 1; i <= 4; i++) answers.Add(Button("Answer" + i, "", null, Add<Image>("Frame" + i).transform));
		return answers;
	}

	// Its third Image is the one that shows the picture.
	static GameObject ZoomLayer(Action zoomOut)
	{
		GameObject layer = Object("ZoomLayer", null, false);
		layer.AddComponent<Image>();
		Button("ZoomOut", "Close", zoomOut, layer.transform);
		// GetComponentsInChildren lists self first, then children in creation order: the layer's
		// Image, the ZoomOut button's Image, then this one. ZoomOut must therefore stay ahead of
		// ZoomImage for the third Image to be the picture.
		Add<Image>("ZoomImage", layer.transform);
		return layer;
	}

	// The exit popup: Yes stops the game, No closes it.
	static GameObject Quit(out Button yes, Action no)
	{
		// The popup starts hidden. Only No gets a listener here; Yes is handed back to the caller.
		GameObject popup = Object("Quit", null, false);
		yes = Button("Yes", "Yes", null, popup.transform);
		Button("No", "No", no, popup.transform);
		return popup;
	}

	/// <summary>
	/// The stub's AudioSource logs the clip's name, so a PlayOneShot of these prints Sound failure
	/// or Sound success.
	/// </summary>
	static AudioClip Clip(string name) { return new AudioClip { name = name }; }

	static void Quiz()
	{
		Cards c = Add<Cards>("Cards");
		c.failure = Clip("failure");
		c.success = Clip("success");
		c.pergunta = Label("Question");
		c.progressao = Label("Progress");
		c.tempo = Label("Clock");
		c.clock = Add<Image>("ClockImage");
		c.imagem = Picture();
		c.buttonSprite = ButtonSprite();
		c.respostas = Answers();
		c.zoomButton = Button("Zoom", "Zoom", c.zoom);
		c.zoomLayer = ZoomLayer(c.zoomOut);
		c.HButton_pula = Button("Skip", "Skip");
		c.HCount_pula = Label("SkipCount");
		c.HButton_metade = Button("Half", "Half");
		c.HCount_metade = Label("HalfCount");
		c.HButton_universitarios = Button("Universitarios", "Universitários");
		c.HCount_universitarios = Label("UniversitariosCount");
		Button("Stop", "Stop", c.exitPopup);
		// The Yes button goes straight into c.HButton_parar through the out argument.
		c.quit = Quit(out c.HButton_parar, c.exitPopupOut);
		// GameOver and Continue are built active, as plain buttons with no listener added here.
		c.sobreposition = Button("GameOver", "Game over");
		c.intermition = Button("Continue", "Continue");
		c.mainColor = main;
		c.buttonColor = light;
		c.bg = grey;
		c.red = red;
		c.green = green;
		Exit();
	}

	static void Training()
	{
		Training t = Add<Training>("Training");
		t.failure = Clip("failure");
		t.success = Clip("success");
		t.pergunta = Label("Question");
		t.imagem = Picture();
		t.buttonSprite = ButtonSprite();
		t.respostas = Answers();
		t.zoomButton = Button("Zoom", "Zoom", t.zoom);
		t.zoomLayer = ZoomLayer(t.zoomOut);
		Button("Stop", "Stop", t.exitPopup);
		Button yes;
		t.quit = Quit(out yes, t.exitPopupOut);
		// In Training, Yes calls HelpParar; that listener is added here, after the popup is built.
		yes.onClick.AddListener(t.HelpParar);
		t.intermition = Button("Continue", "Continue");
		t.buttonColor = light;
		t.bg = grey;
		t.red = red;
		t.green = green;
		// These are named so that the stub's GUI.Box records them. A box drawn with one as its
		// background shows in Host's OnGUI line as red or green, followed by its text.
		t.Tred = new Texture2D(1, 1) { name = "red" };
		t.Tgreen = new Texture2D(1, 1) { name = "green" };
		Exit();
	}

	static void Cadastro()
	{
		Localized(Label("Title"), "ranking");
		Rankings r = Add<Rankings>("Rankings");
		if (serverUrl != null) r.serverUrl = serverUrl;
		r.score = Label("Score");
		r.timming = Label("Time");
		string[] tabs = { "Facil", "Normal", "Dificil" };
		// In both arrays, index 0 is Facil, 1 is Normal and 2 is Dificil, matching tabs.
		r.selectRanking = new Button[3];
		r.ranking = new Text[3];
		for (int i = 0; i < 3; i++) {
			// A C# for loop has one i for all passes. Without this copy, every tab would call
			// SelectRanking(3), the value i holds after the loop ends.
			int n = i;
			r.selectRanking[i] = Button(tabs[i], tabs[i], () => r.SelectRanking(n));
			r.ranking[i] = Label("Ranking" + tabs[i]);
		}
		r.error = Label("Error");
		// These are named so that Host's type command can fill them, for example type Institute
		// followed by the text.
		r.inputName = Add<InputField>("Name");
		r.inputInstitute = Add<InputField>("Institute");
		r.inputCountry = Add<InputField>("Country");
		r.sendButton = Button("Send", "Send");
		r.refreshButton = Button("Refresh", "Refresh");
		r.mainColor = main;
		r.gear = Add<Image>("Gear");
		r.gear.gameObject.SetActive(false);
		// Back returns to Start, not to the scene loaded before this one.
		SceneButton("Back", "Back", "Start");
		Exit();
	}
}
