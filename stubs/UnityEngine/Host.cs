// The engine stand-in's own host, in place of the Unity player: it registers scene builders (what the
// editor's scenes would hold), loads scenes, steps frames (each Time.fixedDeltaTime times Time.timeScale
// of game time) and presses, holds and lets go of keys. Output is the screen and the speaker; Log is
// where print goes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Host
	{
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

		public static TextWriter Output = Console.Out;
		public static TextWriter Log = Console.Error;

		// The level asked for that no builder makes; the run stops there.
		public static string MissingScene { get; private set; }

		public static string PrefsFile { set { PlayerPrefs.File = value; } }

		public static void Register(string sceneName, Action builder) { scenes[sceneName] = builder; }

		public static void LoadScene(string sceneName)
		{
			Application.levelToLoad = null;
			Engine.Unload();
			Action builder;
			if (!scenes.TryGetValue(sceneName, out builder))
			{
				MissingScene = sceneName;
				return;
			}
			MissingScene = null;
			Application.loadedLevelName = sceneName;
			Engine.Build(builder);
		}

		// One frame; a level asked for during it is loaded at its end. False once the run has stopped.
		public static bool Step()
		{
			if (MissingScene != null)
			{
				return false;
			}
			Engine.Frame();
			if (Application.levelToLoad != null)
			{
				LoadScene(Application.levelToLoad);
			}
			return MissingScene == null;
		}

		// A key pressed for the next frame.
		public static void Press(KeyCode key) { Input.down.Add(key); }
		public static void Hold(KeyCode key) { Input.held.Add(key); Input.down.Add(key); }
		public static void LetGo(KeyCode key) { Input.held.Remove(key); }
	}
}
