// Stand-in for Unity's engine, not Unity itself: scene loading, the frame loop and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator steps;
		}

		static List<(string name, Action build)> buildOrder = new List<(string, Action)>();
		internal static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<Routine> routines = new List<Routine>();
		static Scene active;
		static object pending;

		public static Scene GetActiveScene() { return active; }

		// Takes effect at the end of the frame.
		public static void LoadScene(string sceneName) { pending = sceneName; }
		public static void LoadScene(int sceneBuildIndex) { pending = sceneBuildIndex; }

		/// <summary>
		/// For the host: forgets every object and coroutine, takes the builders of the scenes in
		/// build order, and queues build index 0.
		/// </summary>
		internal static void Boot(List<(string, Action)> scenes)
		{
			buildOrder = scenes;
			roots.Clear();
			routines.Clear();
			pending = 0;
		}

		// A scene to load, a coroutine waiting for a web request, or a script not yet started.
		internal static bool busy
		{
			get { return pending != null || routines.Exists(r => r.steps.Current is WWW) || Behaviours().Exists(b => b.isActiveAndEnabled && !b.started); }
		}

		static List<MonoBehaviour> Behaviours()
		{
			return roots.ToArray().SelectMany(g => g.GetComponentsInChildren<MonoBehaviour>(true)).ToList();
		}

		internal static void Run(MonoBehaviour owner, IEnumerator steps)
		{
			Routine r = new Routine { owner = owner, steps = steps };
			if (Step(r)) routines.Add(r);
		}

		static bool Step(Routine r)
		{
			try { return r.steps.MoveNext(); }
			catch (Exception e) { Debug.Log(e); return false; }
		}

		/// <summary>
		/// For the host: one frame. Start for scripts not yet started, Update, the coroutines whose
		/// wait is over, OnGUI, then the scene asked for, if any.
		/// </summary>
		internal static void Frame()
		{
			Time.time += Time.deltaTime;
			Input.NextFrame();
			foreach (MonoBehaviour b in Behaviours())
				if (b.isActiveAndEnabled && !b.started) {
					b.started = true;
					if (b.Call("Start") is IEnumerator steps) b.StartCoroutine(steps);
				}
			foreach (MonoBehaviour b in Behaviours())
				if (b.isActiveAndEnabled) b.Call("Update");
			foreach (Routine r in routines.ToArray())
				if (routines.Contains(r) && !(r.steps.Current is WWW w && !w.isDone) && !Step(r)) routines.Remove(r);
			GUI.drawn.Clear();
			foreach (MonoBehaviour b in Behaviours())
				if (b.isActiveAndEnabled) b.Call("OnGUI");
			if (pending != null) Load();
		}

		// The old scene's objects go, but those given to DontDestroyOnLoad, and their coroutines
		// with them; the new scene is built and all its scripts get Awake.
		static void Load()
		{
			int index = pending is int i ? i : buildOrder.FindIndex(s => s.name == (string)pending);
			pending = null;
			roots.RemoveAll(g => !g.keep);
			List<MonoBehaviour> kept = Behaviours();
			routines.RemoveAll(r => !kept.Contains(r.owner));
			active = new Scene { name = buildOrder[index].name, buildIndex = index };
			buildOrder[index].build();
			foreach (MonoBehaviour b in Behaviours().Except(kept)) b.Call("Awake");
		}
	}
}
