/*
 * Reads the run mode from the arguments, builds the game scene through Host, then turns each typed
 * line into input for the game. Commands that act wait at least one fixed step. The static
 * joystick, set by move and cleared by release, is resent on every step of Wait. Bad arguments end
 * the run with code 2 before any scene loads; otherwise the run returns 0 when input ends or a
 * step fails.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: sets what the menu would, builds the game scene on the engine's stand-in and relays a
/// player's typed commands, one a line, until input ends. Progress is kept in shark-prefs.txt in the
/// working folder.
/// </summary>
public static class Program
{
	static MovingJoystick joystick;

	public static int Main(string[] args)
	{
		// The length is checked first because Setup reads args[0].
		if (args.Length == 0 || !Setup(args))
		{
			Console.Error.WriteLine("usage: normal | adventure N (1-12) | battle");
			return 2;
		}
		Host.PrefsFile = Path.GetFullPath("shark-prefs.txt");
		Host.Register(GameScene.Name, GameScene.Build);
		Host.LoadScene(GameScene.Name);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length > 0 && !Command(words))
			{
				break;
			}
		}
		return 0;
	}

	public static bool Setup(string[] args)
	{
		switch (args[0])
		{
			case "normal":
				Controller.SetGameType(Constants.GameType.kGameTypeNormal);
				return true;
			case "battle":
				Controller.SetGameType(Constants.GameType.kGameTypeBattles);
				return true;
			case "adventure":
				Controller.SetGameType(Constants.GameType.kGameTypeAdventures);
				// The number is parsed straight into Controller.adventureNumber and must lie in 1
				// to maxAdventures. The game type is already set if this fails, but Main then
				// stops with the usage line.
				return args.Length > 1 && int.TryParse(args[1], out Controller.adventureNumber) && Controller.adventureNumber >= 1 && Controller.adventureNumber <= Controller.maxAdventures;
		}
		return false;
	}

	static float Number(string word)
	{
		// The invariant culture makes "0.5" parse the same under any locale; a word that is not a
		// number throws.
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	static KeyCode Arrow(string name)
	{
		switch (name)
		{
			case "up": return KeyCode.UpArrow;
			case "down": return KeyCode.DownArrow;
			case "left": return KeyCode.LeftArrow;
		}
		// Any other word, misspellings included, means right.
		return KeyCode.RightArrow;
	}

	static GameObject Receiver()
	{
		return GameController.SharedController().gameObject;
	}

	// Runs one command; false once the run has ended.
	public static bool Command(string[] words)
	{
		switch (words[0])
		{
			case "wait":
				return Wait(Number(words[1]));
			case "move":
				// Only the first move after a release sends On_JoystickMoveStart; later moves just
				// replace the held stick's values.
				bool starting = joystick == null;
				joystick = new MovingJoystick();
				joystick.joystickAxis = joystick.joystickValue = new Vector2(Number(words[1]), Number(words[2]));
				if (starting)
				{
					Receiver().SendMessage("On_JoystickMoveStart", joystick);
				}
				return Wait(Time.fixedDeltaTime);
			case "release":
				if (joystick != null)
				{
					Receiver().SendMessage("On_JoystickMoveEnd", joystick);
					joystick = null;
				}
				return Wait(Time.fixedDeltaTime);
			case "click":
				try
				{
					Receiver().SendMessage(words[1], words.Length > 2 ? (object)bool.Parse(words[2]) : null);
				}
				catch (MissingMethodException)
				{
					Host.Output.WriteLine("no button sends " + words[1]);
				}
				return Wait(Time.fixedDeltaTime);
			case "key":
				Host.Press(KeyCode.Escape);
				return Wait(Time.fixedDeltaTime);
			case "hold":
				Host.Hold(Arrow(words[1]));
				return Wait(Time.fixedDeltaTime);
			case "letgo":
				Host.LetGo(Arrow(words[1]));
				return Wait(Time.fixedDeltaTime);
			case "status":
				Status.Print(Host.Output);
				return true;
		}
		Host.Output.WriteLine("unknown command: " + words[0]);
		return true;
	}

	// EasyTouch sends On_JoystickMove every frame while the stick is held.
	public static bool Wait(float seconds)
	{
		// The step count is rounded: with a 0.02 s step, wait 1 gives 50 steps, and wait 0.01
		// rounds 0.5 to even and gives none.
		for (int i = (int)Math.Round(seconds / Time.fixedDeltaTime); i > 0; i--)
		{
			if (joystick != null)
			{
				Receiver().SendMessage("On_JoystickMove", joystick);
			}
			if (!Host.Step())
			{
				joystick = null;
				Host.Output.WriteLine(Host.MissingScene + " is the menu, which is not part of this code: the run ends here.");
				return false;
			}
		}
		return true;
	}
}
