using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's game scene on the engine's stand-in and plays it as a player would, through the
/// example's typed commands; what the screen and the speaker say is kept in Screen.
/// </summary>
static class Play
{
	public static StringWriter Screen;

	public static string NewPrefs()
	{
		string file = Path.GetTempFileName();
		File.Delete(file);
		return file;
	}

	// A new launch of the game: Controller.Init runs once a launch.
	public static void LaunchWith(string prefs, params string[] args)
	{
		typeof(Controller).GetField("isInitialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		Host.PrefsFile = prefs;
		Time.timeScale = 1f;
		UnityEngine.Random.seed = 7;
		Screen = new StringWriter();
		Host.Output = Screen;
		Host.Log = TextWriter.Null;
		Program.Setup(args);
		Host.Register(GameScene.Name, GameScene.Build);
		Host.LoadScene(GameScene.Name);
	}

	public static void Launch(params string[] args)
	{
		LaunchWith(NewPrefs(), args);
	}

	public static bool Do(string command)
	{
		return Program.Command(command.Split(' '));
	}

	public static GameController Game { get { return GameController.SharedController(); } }
	public static Transform Shark { get { return Game.player.transform; } }

	public static Enemy[] Creatures(Func<Enemy, bool> which)
	{
		return UnityEngine.Object.FindObjectsOfType<Enemy>().Where(which).ToArray();
	}

	public static bool Alive(Enemy e)
	{
		return e != null && e.gameObject.activeInHierarchy && e.energyBar.valueCurrent > 0;
	}

	static string Number(float v)
	{
		return v.ToString("R", CultureInfo.InvariantCulture);
	}

	public static Transform[] SpawnPoints
	{
		get
		{
			EnemyGenerator g = Game.enemyGenerator;
			return new[] { g.waterPoints, g.beachPoints, g.islandPoints, g.marineLifePoints }.SelectMany(t => Enumerable.Range(0, t.childCount).Select(t.GetChild)).ToArray();
		}
	}

	public static Enemy[] Pool
	{
		get
		{
			Transform pool = Game.enemyGenerator.enemyPool;
			return Enumerable.Range(0, pool.childCount).Select(i => pool.GetChild(i).GetComponent<Enemy>()).ToArray();
		}
	}

	// Steers the joystick at the nearest living creature that fits, and stops on top of it, until it
	// is eaten; null if none is eaten in time.
	public static Enemy Hunt(Func<Enemy, bool> which, float seconds)
	{
		Enemy prey = null;
		for (int frame = 0; frame < seconds / Time.frameLength; frame++)
		{
			if (prey != null && prey.energyBar.valueCurrent <= 0)
			{
				Do("release");
				return prey;
			}
			if (!Alive(prey))
			{
				prey = Creatures(e => which(e) && Alive(e)).OrderBy(e => Vector3.Distance(e.transform.position, Shark.position)).FirstOrDefault();
			}
			if (prey == null)
			{
				Do("release");
				continue;
			}
			Vector3 d = prey.transform.position - Shark.position;
			d.y = 0f;
			Do(d.magnitude < 1.5f ? "release" : "move " + Number(d.normalized.x) + " " + Number(d.normalized.z));
		}
		Do("release");
		return null;
	}
}
