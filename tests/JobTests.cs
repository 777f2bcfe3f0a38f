/*
 * Plays whole games through Play: each test launches the scene on a fresh saved-progress file with
 * random seed 7, then advances it with typed commands such as wait, move, click, hold and key, or
 * with Play's Hunt, Provoke and Steer loops, which issue one command a frame. It then checks the
 * panels, the shark and creatures, Controller's saved values and the text gathered in Play.Screen.
 * Controller and Play keep static state, so each test relies on Launch resetting it first, and the
 * assembly runs its tests one at a time.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the game, played through the example's scene and commands.
/// </summary>
public class JobTests
{
	/// <summary>
	/// Reads the on-screen stamina slider, so the difference between two readings is the stamina
	/// spent in between.
	/// </summary>
	static float Stamina { get { return Play.Game.staminaSlider.slider.value; } }

	[Fact]
	public void ANormalGameEndsWhenStaminaIsGoneAndEverySecondOneAsksForAnAd()
	{
		Play.Launch("normal");
		Assert.True(Play.Game.loadingPanel.activeSelf);
		// After 3.1 seconds of game time the loading panel is down and play has begun; most tests
		// wait this long before acting.
		Play.Do("wait 3.1");
		Assert.False(Play.Game.loadingPanel.activeSelf);
		Assert.True(Play.Game.joystick.activeSelf);
		// With no input, 400 seconds use up the starting stamina of 400, so by then the game must
		// be over.
		Play.Do("wait 400");
		Assert.True(Play.Game.gameOverPanel.activeSelf);
		Assert.Equal("Game Over", Play.Game.gameOverLabel.text);
		Assert.Equal("death", Play.Game.player.animation.playing);
		Assert.True(Play.Game.upgradeButton.activeSelf);
		Assert.Equal(1, Controller.GetGamePlayCount());
		Assert.DoesNotContain("[ad]", Play.Screen.ToString());

		Play.Do("click RestartPressed");
		Play.Do("wait 3.1");
		// The stats start at one point each, so nine rounds of upgrades take every stat to the cap
		// of ten, after which game over no longer offers the upgrade button.
		for (int i = 0; i < 9; i++)
		{
			Controller.UpdateStrength();
			Controller.UpdateSpeed();
			Controller.UpdateStamina();
		}
		Play.Do("wait 400");
		Assert.True(Play.Game.gameOverPanel.activeSelf);
		Assert.False(Play.Game.upgradeButton.activeSelf);
		Assert.Equal(2, Controller.GetGamePlayCount());
		// Only the second game over shows an ad line; the first one left no "[ad]" text on the
		// screen.
		Assert.Single(Play.Screen.ToString().Split('\n'), line => line.StartsWith("[ad]"));
	}

	[Fact]
	public void TheSharkIsSteeredByJoystickAndKeysInsideItsLimits()
	{
		Play.Launch("normal");
		Play.Do("wait 3.6");
		Vector3 start = Play.Shark.position;
		Play.Do("move 1 0");
		Play.Do("wait 1");
		// The precision is zero decimal places, so the east move of 15 units in one second only
		// has to match after rounding.
		Assert.Equal(start.x + 15f, Play.Shark.position.x, 0);
		Assert.Equal(Vector3.right, Play.Shark.forward);
		Play.Do("move 0 1");
		Play.Do("wait 1");
		// Pushing the stick straight north gives a velocity of 30 along z, the starting speed
		// stat, to one decimal place.
		Assert.Equal(30f, Play.Game.player.rigidbody.velocity.z, 1);
		Play.Do("release");
		Assert.Equal(0f, Play.Game.player.rigidbody.velocity.magnitude);

		// The arrow keys give the same velocity as the stick, and letting go of the key stops the
		// shark at once, just as releasing the stick does.
		Play.Do("hold up");
		Assert.Equal(30f, Play.Game.player.rigidbody.velocity.z, 1);
		Play.Do("letgo up");
		Assert.Equal(0f, Play.Game.player.rigidbody.velocity.magnitude);
		Play.Do("hold left");
		// Twenty seconds of holding left carries the shark to its western bound, where its x must
		// equal xDownLimit exactly rather than pass it.
		Play.Do("wait 20");
		Assert.Equal(Play.Game.player.xDownLimit, Play.Shark.position.x);
		Play.Do("letgo left");

		Transform cam = Camera.main.transform;
		// The camera keeps a fixed offset of 20 units east and 8 up from the shark and looks
		// straight at it.
		Assert.Equal(Play.Shark.position + Vector3.right * 20f + Vector3.up * 8f, cam.position);
		Assert.Equal(Vector3.Normalize(Play.Shark.position - cam.position), cam.forward);
		Transform follower = Object.FindObjectsOfType<FollowTarget>()[0].transform;
		Vector3 trail = follower.position;
		Play.Do("wait 3");
		// Three seconds later the follower must be closer to the shark than where it trailed
		// before.
		Assert.True(Vector3.Distance(follower.position, Play.Shark.position) < Vector3.Distance(trail, Play.Shark.position));
		// From facing west to just east of north: the follower turns the short way, across north.
		Play.Do("move 0.17 0.98");
		Play.Do("wait 2");
		// A dot product above 0.9 means the follower faces within about 26 degrees of the shark's
		// heading.
		Assert.True(Vector3.Dot(follower.forward, Play.Shark.forward) > 0.9f);
	}

	[Fact]
	public void EnemiesComeFromThePoolInBatchesAndGoBackWhenEatenAndOutOfSight()
	{
		Play.Launch("normal");
		Play.Do("wait 3.4");
		// Nothing is spawned at 3.4 seconds; the first batch appears within the next 0.2 seconds.
		Assert.Empty(Play.Creatures(e => true));
		Play.Do("wait 0.2");
		// The pool holds 38 creatures, and the first batch takes between 1 and 5 of them.
		Assert.Equal(38, Play.Pool.Length);
		int first = Play.Creatures(e => true).Length;
		Assert.InRange(first, 1, 5);
		// Each non-eagle creature that can still be provoked holds one spawn point tagged
		// Occupied, so the two counts must match.
		Assert.Equal(Play.Creatures(e => e.Type != Constants.EnemyType.kEnemyEagle && e.CanProvoke()).Length, Play.SpawnPoints.Count(p => p.CompareTag("Occupied")));
		Play.Do("wait 10");
		Assert.True(Play.Creatures(e => true).Length > first);

		Enemy eaten = Play.Hunt(e => e.extra == Constants.ExtraType.kExtraNone, 120f);
		Assert.Contains(eaten, Play.Pool);
		Renderer looks = eaten.GetComponentInChildren<Renderer>();
		Assert.True(looks.isVisible);
		// Within 0.45 seconds of being eaten the creature's renderer is off, and 1.5 seconds after
		// that the object is inactive and free again in the pool, unlike people with an extra, who
		// leave it.
		Play.Do("wait 0.45");
		Assert.False(looks.enabled);
		Play.Do("wait 1.5");
		Assert.False(eaten.gameObject.activeSelf);
		Assert.True(eaten.IsFree());
	}

	[Fact]
	public void AnAdventureIsWonAndTheNextOneStarts()
	{
		Play.Launch("adventure", "1");
		Play.Do("wait 3.5");
		Assert.Equal("Bikini Hunter", Play.Game.adventuresPanel.headingLabel.text);
		Assert.True(Play.Game.adventuresPanel.playButton.activeSelf);
		Play.Do("click AdventuresPlayClicked");
		// Two female swimmer kills complete adventure 1; each Hunt allows up to 150 seconds.
		Assert.NotNull(Play.Hunt(e => e.Type == Constants.EnemyType.kEnemyFemaleSwimmer, 150f));
		Assert.NotNull(Play.Hunt(e => e.Type == Constants.EnemyType.kEnemyFemaleSwimmer, 150f));
		Assert.Equal("Adventure Complete", Play.Game.adventuresPanel.titleLabel.text);
		Assert.Equal(3, Play.Game.adventuresPanel.starSprites.Count(s => s.activeSelf));
		Assert.True(Play.Game.adventuresPanel.nextButton.activeSelf);
		// Finishing adventure 1 unlocks adventure 2, whose stars stay at -1 because it has not
		// been played.
		Assert.Equal(3, Controller.GetLevelStars(1));
		Assert.Equal(-1, Controller.GetLevelStars(2));
		// The currency left over after every kill's reward (rewardValue times the kills of that
		// type) is 200, the adventure's own prize.
		Assert.Equal(200, Controller.GetCurrency() - Play.Game.enemyGenerator.enemies.Sum(e => e.rewardValue * Controller.GetKills((int)e.Type)));
		// On the completion panel the same AdventuresPlayClicked handler starts the next
		// adventure.
		Play.Do("click AdventuresPlayClicked");
		Play.Do("wait 0.1");
		Assert.Equal("Adventure 2", Play.Game.adventuresPanel.titleLabel.text);
		Assert.Equal("Kill 6 Swimmers", Play.Game.adventuresPanel.descriptionLabel.text);
	}

	[Fact]
	public void ThreeBossKillsWinABattle()
	{
		Play.Launch("battle");
		Play.Do("wait 3.1");
		Assert.Contains("[sound] battle_start", Play.Screen.ToString());
		// Creatures whose names end in "_anim_fbxBig" are the ones this battle counts; three such
		// kills win it.
		Assert.NotNull(Play.Hunt(e => e.name.EndsWith("_anim_fbxBig"), 60f));
		// The message label appears after the first kill and is hidden again 2.5 seconds later.
		Assert.True(Play.Game.msgLabel.gameObject.activeSelf);
		Play.Do("wait 2.5");
		Assert.False(Play.Game.msgLabel.gameObject.activeSelf);
		Assert.NotNull(Play.Hunt(e => e.name.EndsWith("_anim_fbxBig"), 60f));
		Assert.NotNull(Play.Hunt(e => e.name.EndsWith("_anim_fbxBig"), 60f));
		Assert.True(Play.Game.gameOverPanel.activeSelf);
		Assert.Equal("You Won!", Play.Game.gameOverLabel.text);
		Assert.Contains("[sound] win", Play.Screen.ToString());
		// Winning unlocks exactly three of the four creatures.
		Assert.Equal(3, new[] { Controller.IsTurtleUnlocked(), Controller.IsDolphinUnlocked(), Controller.IsOrcaUnlocked(), Controller.IsOctopusUnlocked() }.Count(u => u));
	}

	[Fact]
	public void NearbyEnemiesAttackOrFleeAndGiveUpWhenTheSharkIsFar()
	{
		Play.Launch("normal");
		Play.Do("wait 3.6");
		// The fleeing creature is one that cannot attack; three seconds later it must be more than
		// 5 units farther from the shark than when it was provoked.
		Enemy fleeing = Play.Provoke(e => !e.canAttack);
		Assert.NotNull(fleeing);
		float near = Vector3.Distance(fleeing.transform.position, Play.Shark.position);
		Play.Do("wait 3");
		Assert.True(Vector3.Distance(fleeing.transform.position, Play.Shark.position) > near + 5f);

		Enemy attacker = Play.Provoke(e => e.canAttack);
		Assert.NotNull(attacker);
		// Up to 500 frames of 0.02 seconds (10 seconds) are allowed for the attacker to reach its
		// attack animation.
		for (int i = 0; i < 500 && attacker.animation.playing != "attack"; i++)
		{
			Play.Do("wait 0.02");
		}
		float stamina = Stamina;
		Play.Do("wait 2");
		// With a game time of 400, the attack must drain more than 3/400 = 0.0075 stamina over two
		// seconds.
		Assert.True(stamina - Stamina > 3f / Controller.GetGameTime());

		KTPlayer shark = Play.Game.player;
		float radarRange = shark.GetComponent<RadarSystem>().range;
		foreach (Enemy chaser in new[] { attacker, fleeing })
		{
			System.Func<bool> outOfBounds = () => chaser.transform.position.x > shark.xUpLimit + 10f || chaser.transform.position.x < shark.xDownLimit - 10f
				|| chaser.transform.position.z > shark.zUpLimit + 10f || chaser.transform.position.z < shark.zDownLimit - 10f;
			// Each frame the shark is steered straight away from the chaser (shark minus chaser),
			// for up to 600 frames, until the chaser leaves the play area by more than 10 units or
			// is safe again beyond radar range plus 5.
			for (int i = 0; i < 600 && !outOfBounds() && !(chaser.IsSafe && Vector3.Distance(chaser.transform.position, Play.Shark.position) > radarRange + 5f); i++)
			{
				Play.Steer(Play.Shark.position - chaser.transform.position, 0f);
			}
			Play.Do("release");
			// The chaser either gave up and can be provoked again, or left the bounds and can no
			// longer be provoked.
			Assert.True(chaser.IsSafe && chaser.CanProvoke() || outOfBounds() && !chaser.CanProvoke());
		}
	}

	[Fact]
	public void BitesLowerTheHealthBarUntilTheCreatureDiesAndPays()
	{
		Play.Launch("normal");
		Play.Do("wait 3.1");
		Enemy eaten = Play.Hunt(e => e.Type == Constants.EnemyType.kEnemySmallShark, 300f);
		Assert.NotNull(eaten);
		// A dead creature's health bar is red, the colour a value of 35 or less turns it.
		Assert.Equal(Color.red, eaten.energyBar.GetComponent<EnergyBarToolkit.FilledRenderer3D>().textureBarColor);
		Play.Do("wait 0.3");
		// Within 0.3 seconds of the kill a blood effect is spawned and the death sound is played.
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Blood(Clone)");
		Assert.Contains("[sound] small_shark_death", Play.Screen.ToString());
		Assert.True(Controller.GetKills((int)Constants.EnemyType.kEnemySmallShark) >= 1);
		Assert.True(Controller.GetTotalKills() >= 1);
		Assert.Equal(Controller.GetCurrency().ToString(), Play.Game.currencyLabel.text);
	}

	[Fact]
	public void PauseResumeRestartUpgradesAndTheEscapeKey()
	{
		Play.Launch("normal");
		Play.Do("wait 3.1");
		// While paused, the stick neither moves the shark nor drains stamina; both are unchanged
		// after two seconds of input.
		Play.Do("click PauseGame true");
		Assert.True(Play.Game.pausePanel.activeSelf);
		float stamina = Stamina;
		Vector3 place = Play.Shark.position;
		Play.Do("move 1 0");
		Play.Do("wait 2");
		Play.Do("release");
		Assert.Equal(stamina, Stamina);
		Assert.Equal(place, Play.Shark.position);
		Play.Do("click PauseGame false");
		Assert.False(Play.Game.pausePanel.activeSelf);
		Play.Do("wait 1");
		Assert.True(Stamina < stamina);

		Play.Do("click RestartPressed");
		Play.Do("wait 0.1");
		Assert.True(Play.Game.loadingPanel.activeSelf);
		// The restart counts as the second game played.
		Assert.Equal(2, Controller.GetGamePlayCount());
		Play.Do("wait 3.1");
		Play.Do("click PauseGame true");
		// Escape while paused asks for MenuScene, which Play never registers with the host, so the
		// command reports false; the time scale is back to 1.
		Assert.False(Play.Do("key escape"));
		Assert.Equal("MenuScene", Host.MissingScene);
		Assert.Equal(1f, Time.timeScale);

		Play.Launch("normal");
		// A second controller going away leaves the scene's own one in place.
		Object.Destroy(Object.Instantiate(Play.Game).gameObject);
		Play.Do("wait 0.02");
		// The command reports false, as escape did, yet the flag for switching to upgrades is set.
		Assert.False(Play.Do("click UpgradesPressed"));
		Assert.True(Controller.shouldSwitchToUpgrades);
	}

	[Fact]
	public void ProgressIsSavedAndFoundOnTheNextLaunch()
	{
		// NewPrefs returns a path with no file yet, so this launch starts from a fresh install.
		string prefs = Play.NewPrefs();
		Play.LaunchWith(prefs, "normal");
		Play.Do("wait 3.1");
		Controller.UpdateStrength();
		Assert.NotNull(Play.Hunt(e => true, 120f));
		Controller.SetAventureStars(1, 3);
		Controller.UnlockAdventure(2);
		int currency = Controller.GetCurrency();
		int kills = Controller.GetTotalKills();
		Assert.True(kills > 0);

		// The next launch is a new process of the built example, on a copy of the same saved progress.
		string folder = Directory.CreateTempSubdirectory().FullName;
		File.Copy(prefs, Path.Combine(folder, "shark-prefs.txt"));
		// Runs the built game assembly under dotnet in a temporary folder whose shark-prefs.txt
		// holds the copied progress.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\" normal")
			{ WorkingDirectory = folder, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
		using (Process game = Process.Start(start))
		{
			// Standard error is drained in the background so that the child cannot block on a full
			// error pipe while the test reads standard output.
			game.StandardError.ReadToEndAsync();
			// Closing standard input after the two commands lets the child finish once it has
			// printed its status.
			game.StandardInput.Write("wait 0.1\nstatus\n");
			game.StandardInput.Close();
			// The child's launch is the second game counted on this progress, so it reports games
			// 2, along with the currency, kills and stars set above.
			Assert.Contains("saved: currency " + currency + ", total kills " + kills + ", games 2, unlocked, adventures' stars 1:3 2:-1\n", game.StandardOutput.ReadToEnd());
			game.WaitForExit();
		}
		Play.Relaunch(Path.Combine(folder, "shark-prefs.txt"));
		Controller.Init();
		// One strength upgrade took strength from 20 to 26 and its price from 100 to 200, and both
		// are read back from the copied file.
		Assert.Equal(26, Controller.GetStrength());
		Assert.Equal(200, Controller.GetStrengthUpgradePrice());
	}

	[Fact]
	public void ItRainsOnTheFifthRestart()
	{
		Play.Launch("normal");
		for (int start = 1; start <= 6; start++)
		{
			Play.Do("wait 0.1");
			GameObject[] rain = Object.FindObjectsOfType<EffectsHandler>()[0].rainEffects;
			// Start 1 is the launch and each later start follows a restart, so only the sixth
			// start (the fifth restart) turns on one rain effect.
			Assert.Equal(start == 6 ? 1 : 0, rain.Count(r => r.activeSelf));
			Play.Do("click RestartPressed");
		}
	}

	[Fact]
	public void CreaturesTakeTheirLooksInTurn()
	{
		Play.Launch("normal");
		Play.Do("wait 60");
		Transform pool = Play.Game.enemyGenerator.enemyPool;
		// Child 2 of each pooled creature holds its EnemyRenderer; only renderers with a material
		// assigned have taken a look yet.
		EnemyRenderer[] looks = Enumerable.Range(0, pool.childCount).Select(i => pool.GetChild(i).GetChild(2).GetComponent<EnemyRenderer>())
			.Where(r => r.renderer.material != null).ToArray();
		Assert.True(looks.Length >= 3);
		foreach (bool isMale in new[] { true, false })
		{
			EnemyRenderer[] mine = looks.Where(r => r.isMale == isMale).ToArray();
			// For each sex this counts how many renderers wear each material; a spread of at most
			// one means the materials were given out in turn. If a sex has no renderers, a single
			// zero count passes.
			int[] counts = mine.Length == 0 ? new int[1] : mine[0].mats.Select(m => mine.Count(r => r.renderer.material == m)).ToArray();
			Assert.True(counts.Max() - counts.Min() <= 1);
		}
	}
}
