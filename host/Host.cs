// The host example: plays Unity's part. It loads build index 0, takes the player's input as typed
// commands, runs frames until nothing is pending and prints the screen after each command.
using System;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Host
{
	readonly StringWriter output = new StringWriter();

	/// <summary>
	/// A new run of the game, with its PlayerPrefs and ranking databases in dataPath; Rankings
	/// goes to serverUrl when one is given.
	/// </summary>
	public Host(string dataPath, string serverUrl = null)
	{
		Scenes.serverUrl = serverUrl;
		Application.persistentDataPath = dataPath;
		Application.quitting = false;
		Debug.output = output;
		SceneManager.Boot(Scenes.BuildOrder());
	}

	public bool quit { get { return Application.quitting; } }

	/// <summary>
	/// Carries out one command (click NAME, toggle NAME, type NAME TEXT, key Escape|Space, wait
	/// SECONDS; anything else only runs frames) and gives back what was logged and the screen.
	/// </summary>
	public string Do(string command)
	{
		string[] words = command.Trim().Split(' ', 3);
		string name = words.Length > 1 ? words[1] : string.Empty;
		switch (words[0]) {
			case "click": Find<Button>(name)?.onClick.Invoke(); break;
			case "toggle": Toggle t = Find<Toggle>(name); if (t) t.isOn = !t.isOn; break;
			case "type": InputField f = Find<InputField>(name); if (f) f.text = words.Length > 2 ? words[2] : string.Empty; break;
			case "key": Input.Press(Enum.Parse<KeyCode>(name)); break;
			case "wait": for (float s = float.Parse(name); s > 0 && !quit; s -= Time.deltaTime) SceneManager.Frame(); break;
		}
		for (int frames = 0; !quit && (frames == 0 || SceneManager.busy) && frames < 10000; frames++) {
			SceneManager.Frame();
			if (SceneManager.busy) Thread.Sleep(1);
		}
		if (!quit) Screen();
		string text = output.ToString();
		output.GetStringBuilder().Clear();
		return text;
	}

	// Only what is active can be clicked.
	T Find<T>(string name) where T : Component
	{
		foreach (GameObject root in SceneManager.roots)
			foreach (T c in root.GetComponentsInChildren<T>())
				if (c.name == name && c.gameObject.activeInHierarchy) return c;
		output.WriteLine("nothing named " + name);
		return null;
	}

	// The scene's name, then each active text, button, toggle, input field and picture, and what
	// OnGUI drew.
	void Screen()
	{
		output.WriteLine("== " + SceneManager.GetActiveScene().name);
		foreach (GameObject root in SceneManager.roots) Print(root);
		if (GUI.drawn.Count > 0) output.WriteLine("OnGUI: " + string.Join(" ", GUI.drawn));
	}

	void Print(GameObject g)
	{
		if (!g.activeInHierarchy) return;
		Text text = g.GetComponent<Text>();
		Image image = g.GetComponent<Image>();
		if (g.GetComponent<Button>())
			output.WriteLine("[" + g.name + "] " + g.GetComponentInChildren<Text>().text + " " + Hex(image.color));
		else if (g.GetComponent<Toggle>())
			output.WriteLine((g.GetComponent<Toggle>().isOn ? "(x) " : "( ) ") + g.name + " " + g.GetComponentInChildren<Text>().text);
		else if (g.GetComponent<InputField>())
			output.WriteLine(g.name + " [" + g.GetComponent<InputField>().text + "]");
		else if (text && text.enabled && !(g.transform.parent && g.transform.parent.GetComponent<Selectable>()))
			output.WriteLine(g.name + ": " + text.text);
		else if (image && image.sprite)
			output.WriteLine(g.name + ": picture " + image.sprite.name);
		foreach (Transform child in g.transform.children) Print(child.gameObject);
	}

	static string Hex(Color c) { return "#" + ((int)(c.r * 255)).ToString("X2") + ((int)(c.g * 255)).ToString("X2") + ((int)(c.b * 255)).ToString("X2"); }

	static void Main(string[] args)
	{
		Console.OutputEncoding = Encoding.UTF8;
		// --online: the ranking server's stand-in on a free port of 127.0.0.1.
		RankingServer server = Array.IndexOf(args, "--online") >= 0 ? new RankingServer() : null;
		Host host = new Host(Application.persistentDataPath, server?.url);
		Console.Write(host.Do(string.Empty));
		string line;
		while (!host.quit && (line = Console.ReadLine()) != null && line.Trim() != "quit") Console.Write(host.Do(line));
	}
}
