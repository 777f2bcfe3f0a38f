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

	// A new launch of the game on that saved progress: Controller.Init runs once a launch, and no stick is held.
	public static void Relaunch(string prefs)
	{
		typeof(Controller).GetField("isInitialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		typeof(Program).GetField("joystick", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Host.PrefsFile = prefs;
	}

	public static void LaunchWith(string prefs, params string[] args)
	{
		Relaunch(prefs);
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

	// One frame with the joystick held toward that way, or let go within the last stretch.
	public static void Steer(Vector3 way, float stopWithin)
	{
		way.y = 0f;
		Do(way.magnitude < stopWithin ? "release" : "move " + Number(way.normalized.x) + " " + Number(way.normalized.z));
	}

	// Heads for the nearest idle creature that fits until the radar provokes it.
	public static Enemy Provoke(Func<Enemy, bool> which)
	{
		Enemy target = null;
		for (int frame = 0; frame < 3000; frame++)
		{
			if (target != null && !target.IsSafe && Alive(target))
			{
				Do("release");
				return target;
			}
			target = Creatures(e => which(e) && e.CanProvoke()).OrderBy(e => Vector3.Distance(e.transform.position, Shark.position)).FirstOrDefault();
			Steer(target == null ? Vector3.zero : target.transform.position - Shark.position, 1f);
		}
		return null;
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

	static Enemy Nearest(Func<Enemy, bool> which)
	{
		KTPlayer shark = Game.player;
		return Creatures(e => which(e) && Alive(e) && Mathf.Clamp(e.transform.position.x, shark.xDownLimit, shark.xUpLimit) == e.transform.position.x
			&& Mathf.Clamp(e.transform.position.z, shark.zDownLimit, shark.zUpLimit) == e.transform.position.z)
			.OrderBy(e => Vector3.Distance(e.transform.position, Shark.position)).FirstOrDefault();
	}

	// Steers the joystick at the nearest living creature within reach that fits, eating the nearest
	// other one while none fits, and stops on top of it; the first one that fits to be eaten, or null
	// if none is in time.
	public static Enemy Hunt(Func<Enemy, bool> which, float seconds)
	{
		Enemy prey = null;
		for (int frame = 0; frame < seconds / Time.fixedDeltaTime; frame++)
		{
			if (prey != null && prey.energyBar.valueCurrent <= 0 && which(prey))
			{
				Do("release");
				return prey;
			}
			prey = Nearest(which) ?? (Alive(prey) ? prey : Nearest(e => true));
			Steer(prey == null ? Vector3.zero : prey.transform.position - Shark.position, 1.5f);
		}
		Do("release");
		return null;
	}
}
