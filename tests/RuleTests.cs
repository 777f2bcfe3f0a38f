/*
 * Checks Controller's saved-progress rules and the game rules behind the scene. ControllerRules
 * points Controller at a brand-new prefs path through Play.Relaunch, runs Init, and calls
 * Controller's static getters and setters directly. GameRules launches the scene as JobTests does,
 * then changes generator limits, pool members and enemies in place, reading private fields by
 * reflection where needed. Every rule is checked against values traced from a known starting
 * state.
 */
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// Controller's saved progress on a fresh install.
/// </summary>
public class ControllerRules
{
	/// <summary>
	/// Each instance gets its own path, and xUnit builds one instance per test, so no test sees
	/// another's progress.
	/// </summary>
	readonly string prefs = Play.NewPrefs();

	public ControllerRules()
	{
		// Relaunch clears Controller's initialized flag, so Init runs on this file even though an
		// earlier test has already initialized Controller.
		Play.Relaunch(prefs);
		Controller.Init();
	}

	[Fact]
	public void TheFirstRunSetsStartingStatsAndPricesOnlyOnce()
	{
		Assert.Equal(new[] { 20, 30, 400 }, new[] { Controller.GetStrength(), Controller.GetSpeed(), Controller.GetStamina() });
		Assert.Equal(new[] { 1, 1, 1 }, new[] { Controller.GetStrengthPoints(), Controller.GetSpeedPoints(), Controller.GetStaminaPoints() });
		Assert.Equal(new[] { 100, 100, 100 }, new[] { Controller.GetStrengthUpgradePrice(), Controller.GetSpeedUpgradePrice(), Controller.GetStaminaUpgradePrice() });
		Assert.Equal(100, Controller.GetRewardVideoValue());
		Assert.Equal(400, Controller.GetGameTime());
		// After one stamina upgrade, a relaunch and Init keep the saved values instead of writing
		// the defaults again: stamina goes from 400 to 500 and the price from 100 to 200.
		Controller.UpdateStamina();
		Play.Relaunch(prefs);
		Controller.Init();
		Assert.Equal(500, Controller.GetStamina());
		Assert.Equal(200, Controller.GetStaminaUpgradePrice());
	}

	[Fact]
	public void EachUpgradeRaisesTheStatAndDoublesItsPriceWithPointsCappedAtTen()
	{
		// Each speed upgrade adds 2 and doubles the price: speed goes 30, 32, 34, the price 100,
		// 200, 400, and the points 1, 2, 3.
		Controller.UpdateSpeed();
		Controller.UpdateSpeed();
		Assert.Equal(34, Controller.GetSpeed());
		Assert.Equal(400, Controller.GetSpeedUpgradePrice());
		Assert.Equal(3, Controller.GetSpeedPoints());
		// Twelve strength upgrades add 6 each (20 + 72 = 92) and double the price twelve times
		// (100 × 4096 = 409600), but the points stop at 10 instead of reaching 13.
		for (int i = 0; i < 12; i++)
		{
			Controller.UpdateStrength();
		}
		Assert.Equal(20 + 12 * 6, Controller.GetStrength());
		Assert.Equal(100 << 12, Controller.GetStrengthUpgradePrice());
		Assert.Equal(10, Controller.GetStrengthPoints());
	}

	[Fact]
	public void SpendingLowersTheBalanceButNotTheLifetimeTotal()
	{
		// Spending 100 of 300 leaves a balance of 200, while the lifetime total stays at 300.
		Controller.UpdateCurrency(300);
		Controller.UpdateCurrency(-100);
		Assert.Equal(200, Controller.GetCurrency());
		Assert.Equal(300, Controller.GetTotalCurrency());
	}

	[Fact]
	public void TheCyclingValuesWrapAround()
	{
		// The material getters return the current index and then advance it, so the male index
		// cycles 0, 1, 2 and the female index 0, 1.
		Assert.Equal(new[] { 0, 1, 2, 0 }, Enumerable.Range(0, 4).Select(i => Controller.GetMaleMatValue()).ToArray());
		Assert.Equal(new[] { 0, 1 }, Enumerable.Range(0, 2).Select(i => Controller.GetFemaleMatValue()).ToArray());
		// Setting the day time advances it before it is read, so four steps give 1, 2, 3 and back
		// to 0; combination and attack type flip between 1 and 0.
		Assert.Equal(new[] { 1, 2, 3, 0 }, Enumerable.Range(0, 4).Select(i => { Controller.SetDayTimeValue(); return Controller.GetDayTimeValue(); }).ToArray());
		Assert.Equal(new[] { 1, 0 }, Enumerable.Range(0, 2).Select(i => { Controller.UpdateCombinationValue(); return Controller.GetCombinationValue(); }).ToArray());
		Assert.Equal(new[] { 1, 0 }, Enumerable.Range(0, 2).Select(i => { Controller.SetPlayerAttackType(); return Controller.GetPlayerAttackType(); }).ToArray());
		// The reward video value rises by 200 a step from 100 and stops at 1000.
		Assert.Equal(new[] { 200, 400, 600, 800, 1000, 1000 }, Enumerable.Range(0, 6).Select(i => { Controller.UpdateRewardVideoValue(); return Controller.GetRewardVideoValue(); }).ToArray());
		// Each value is read before SetRainCount raises it, so the counter goes 0, 1, 2.
		Assert.Equal(new[] { 0, 1, 2 }, Enumerable.Range(0, 3).Select(i => { int n = Controller.GetRainCount(); Controller.SetRainCount(); return n; }).ToArray());
	}

	[Fact]
	public void AdventuresUnlockOnceAndKeepTheirStars()
	{
		Assert.True(Controller.IsAdventureUnlocked(1));
		Assert.False(Controller.IsAdventureUnlocked(2));
		Controller.UnlockAdventure(2);
		Assert.Equal(-1, Controller.GetLevelStars(2));
		Controller.SetAventureStars(2, 3);
		// Unlocking an adventure that is already unlocked keeps its 3 stars instead of resetting
		// them to -1.
		Controller.UnlockAdventure(2);
		Assert.Equal(3, Controller.GetLevelStars(2));
		Assert.False(Controller.IsAdventureUnlocked(3));
	}

	[Fact]
	public void KillsAreKeptByTypeAndTheTotalCountsTypesOneToNine()
	{
		Controller.UpdateKills((int)Constants.EnemyType.kEnemyMale, 2);
		Controller.UpdateKills((int)Constants.EnemyType.kEnemyDolphin, 1);
		Controller.UpdateKills((int)Constants.EnemyType.kEnemyOrca, 5);
		// The total counts the 2 Male kills and the 1 Dolphin kill, but not the 5 Orca kills or
		// the 5 None kills.
		Controller.UpdateKills((int)Constants.EnemyType.kEnemyNone, 5);
		Assert.Equal(2, Controller.GetKills((int)Constants.EnemyType.kEnemyMale));
		Assert.Equal(3, Controller.GetTotalKills());
	}
}

/// <summary>
/// The rules that the scene's jobs rest on: adventure counting, game over, the generator's batches and
/// pool, and a creature's damage, attack and dance.
/// </summary>
public class GameRules
{
	[Fact]
	public void LandAndBeachPeopleCountForPeopleTargetsAndCountsStopAtZero()
	{
		Play.Launch("adventure", "9");
		Play.Do("wait 3.1");
		Play.Do("click AdventuresPlayClicked");
		for (int i = 0; i < 10; i++)
		{
			// Ten swimmer kills of 60 each do not yet finish adventure 9, so its panel stays
			// hidden.
			Play.Game.UpdateData(60, Constants.EnemyType.kEnemyFemaleSwimmer);
		}
		Assert.False(Play.Game.adventuresPanel.gameObject.activeSelf);
		for (int i = 0; i < 11; i++)
		{
			Play.Game.UpdateData(50, Constants.EnemyType.kEnemyFemaleBeach, Constants.ExtraType.kExtraOnBeach);
		}
		Assert.Equal("Adventure Complete", Play.Game.adventuresPanel.titleLabel.text);
		// The currency is 600 from swimmers plus 550 from beach people plus the adventure's prize
		// of 800, which gives 1950.
		Assert.Equal((10 * 60 + 11 * 50 + 800).ToString(), Play.Game.currencyLabel.text);
		Assert.Equal(3, Controller.GetLevelStars(9));
		Assert.True(Controller.IsAdventureUnlocked(10));
	}

	[Fact]
	public void AFailedAdventureOffersRetryAndStaysOver()
	{
		Play.Launch("adventure", "1");
		Play.Do("wait 3.1");
		Play.Do("click AdventuresPlayClicked");
		// 401 seconds is one second past the 400-second game time, so the adventure runs out.
		Play.Do("wait 401");
		Assert.Equal("Adventure Failed", Play.Game.adventuresPanel.titleLabel.text);
		Assert.True(Play.Game.adventuresPanel.retryButton.activeSelf);
		Assert.False(Play.Game.adventuresPanel.nextButton.activeSelf);
		Assert.Contains("[sound] lose", Play.Screen.ToString());
		// Kills made after the failure neither complete the adventure nor unlock the next one.
		Play.Game.UpdateData(60, Constants.EnemyType.kEnemyFemaleSwimmer);
		Play.Game.UpdateData(60, Constants.EnemyType.kEnemyFemaleSwimmer);
		Assert.Equal("Adventure Failed", Play.Game.adventuresPanel.titleLabel.text);
		Assert.False(Controller.IsAdventureUnlocked(2));
	}

	[Fact]
	public void BatchesAreUpToFiveUntilFiveOrFewerSlotsAreLeftThenOneAndOnlyThePlacedCount()
	{
		Play.Launch("normal");
		// The editor's maxima for people on the beach alone: seven, for eight beach points.
		EnemyGenerator generator = Play.Game.enemyGenerator;
		// Every maximum except the male one is set to zero, so at most seven creatures can be
		// placed in total.
		generator.maxFemaleSwimmer1 = generator.maxFemaleBeach = generator.maxFemaleLand = generator.maxSmallShark = 0;
		generator.maxBigShark = generator.maxEagle = generator.maxTurtles = generator.maxDolphins = 0;
		generator.maxMale = 7;
		Play.Do("wait 3.6");
		// totalEnemies is private, so it is read by reflection each frame.
		FieldInfo total = typeof(EnemyGenerator).GetField("totalEnemies", BindingFlags.Instance | BindingFlags.NonPublic);
		int last = (int)total.GetValue(generator);
		Assert.InRange(last, 1, 5);
		bool sawSingle = false;
		for (int frame = 0; frame < 10000; frame++)
		{
			Play.Do("wait 0.02");
			int now = (int)total.GetValue(generator);
			// The generator's count must always equal the number of pooled creatures in use.
			Assert.Equal(Play.Pool.Count(e => !e.IsFree()), now);
			if (now > last)
			{
				// A batch adds 1 to 5 while more than five slots remain, and exactly 1 after that:
				// from 1 placed (6 left) up to 5 may come; from 4 placed (3 left) only 1.
				Assert.InRange(now - last, 1, 7 - last > 5 ? 5 : 1);
				sawSingle |= 7 - last <= 5;
			}
			last = now;
		}
		// The single-creature rule must have been seen at least once in the 10000 frames (200
		// seconds).
		Assert.True(sawSingle);
	}

	[Fact]
	public async Task ABatchGivesUpWhenNoPooledCreatureIsFree()
	{
		Play.Launch("normal");
		Play.Do("wait 3.6");
		// Every pooled creature is taken out as placing does, while fewer than the maxima are counted.
		foreach (Enemy e in Play.Pool.Where(e => e.IsFree()))
		{
			e.gameObject.SetActive(true);
			e.Init(null);
		}
		Task batch = Task.Run(() => Play.Do("wait 10"));
		// The ten-second wait must finish within 30 real seconds; WhenAny returns the delay task
		// instead if the batch keeps trying forever.
		Assert.Same(batch, await Task.WhenAny(batch, Task.Delay(30000)));
	}

	[Fact]
	public void ADancerTakenAgainFromThePoolGetsItsOwnIdleBack()
	{
		Play.Launch("normal");
		Play.Do("wait 3.6");
		Enemy male = Play.Pool.First(e => e.Type == Constants.EnemyType.kEnemyMale);
		for (int i = 0; i < 40; i++)
		{
			male.Reset();
			male.gameObject.SetActive(true);
			male.Init(null);
			// After each of forty takes, the first idle name must match the animation chosen for
			// that take: "dance" only while dancing, otherwise "idle".
			Assert.Equal(male.animation.playing == "dance" ? "dance" : "idle", male.idleAnimName[0]);
		}
	}

	[Fact]
	public void AnAttackThatEndsStopsItsBitesSoTheNextChaseGoesOn()
	{
		Play.Launch("normal");
		Play.Do("wait 3.6");
		// The attacker is taken from the pool as placing does, and provoked as the radar does it.
		Play.Shark.GetComponent<RadarSystem>().enabled = false;
		Enemy attacker = Play.Pool.First(e => e.Type == Constants.EnemyType.kEnemySmallShark && e.IsFree());
		attacker.transform.position = Play.Shark.position + Vector3.right * 8f;
		attacker.gameObject.SetActive(true);
		attacker.Init(null);
		attacker.IsSafe = false;
		attacker.Provoked();
		Play.Do("wait 0.3");
		Assert.Equal("attack", attacker.animation.playing);
		// Once the shark is 15 units away the attack ends, and within 0.6 seconds the attacker can
		// be provoked again.
		attacker.transform.position = Play.Shark.position + Vector3.right * 15f;
		Play.Do("wait 0.6");
		Assert.True(attacker.CanProvoke());
		// Provoked again from 25 units away, it must chase (the "run" animation) and stay unsafe,
		// rather than be held back by bites left over from the last attack.
		attacker.transform.position = Play.Shark.position + Vector3.right * 25f;
		attacker.IsSafe = false;
		attacker.Provoked();
		Play.Do("wait 1");
		Assert.False(attacker.IsSafe);
		Assert.Equal("run", attacker.animation.playing);
	}

	[Fact]
	public void EatenPeopleWithAnExtraLeaveThePool()
	{
		Play.Launch("normal");
		Play.Do("wait 3.6");
		Enemy eaten = Play.Hunt(e => e.extra != Constants.ExtraType.kExtraNone, 200f);
		Assert.NotNull(eaten);
		GameObject body = eaten.gameObject;
		for (int i = 0; i < 500 && body.activeSelf; i++)
		{
			// Steers the shark away from the eaten body each frame until the body turns inactive,
			// for up to 500 frames.
			Play.Steer(Play.Shark.position - body.transform.position, 0f);
		}
		Play.Do("wait 0.1");
		// Unity's overloaded == reports destroyed objects as null, so both the body and its Enemy
		// must be gone, leaving 37 of the 38 pooled creatures.
		Assert.True(body == null);
		Assert.True(eaten == null);
		Assert.Equal(37, Play.Pool.Length);
	}

	[Fact]
	public void ARunningCreatureTurnsAwayFromWhatIsInItsLine()
	{
		Play.Launch("normal");
		Play.Do("wait 13.6");
		// Moving north and releasing leaves the shark facing Vector3.forward, which the runner is
		// then aligned with.
		Play.Do("move 0 1");
		Play.Do("release");
		// The runner is provoked here as the radar does it, and the radar leaves the one ahead idle.
		Play.Shark.GetComponent<RadarSystem>().enabled = false;
		Enemy runner = Play.Creatures(e => !e.canAttack && e.CanProvoke()).First();
		// The creature ahead is one without a splineMove, so it stays where it is placed, 4 units
		// in the runner's path.
		Enemy ahead = Play.Creatures(e => e != runner && e.CanProvoke() && e.GetComponent<SWS.splineMove>() == null).First();
		runner.transform.forward = Play.Shark.forward;
		ahead.transform.position = runner.transform.position + runner.transform.forward * 4f;
		runner.IsSafe = false;
		runner.Provoked();
		bool turned = false;
		for (int i = 0; i < 100; i++)
		{
			Play.Do("wait 0.02");
			// A dot product below 0.9 with north means the runner has turned more than about 26
			// degrees off its line.
			turned |= Vector3.Dot(runner.transform.forward, Vector3.forward) < 0.9f;
			Assert.False(ahead.collider.bounds.Contains(runner.collider.bounds.center));
		}
		Assert.True(turned);
	}

	[Fact]
	public void DamageTurnsTheBarRedAt35AndKillsOnlyOnce()
	{
		Play.Launch("normal");
		Play.Do("wait 60");
		// A creature at full health with more than 36 can be brought to exactly 36 without dying.
		Enemy e = Play.Creatures(c => c.maxHealth > 36 && c.energyBar.valueCurrent == c.maxHealth).First();
		EnergyBarToolkit.FilledRenderer3D bar = e.energyBar.GetComponent<EnergyBarToolkit.FilledRenderer3D>();
		int kills = Controller.GetKills((int)e.Type);
		// Damage of maxHealth − 36 leaves 36 and a green bar; one more point makes 35 and turns it
		// red.
		e.ApplyDamage(e.maxHealth - 36);
		Assert.Equal(Color.green, bar.textureBarColor);
		e.ApplyDamage(1);
		Assert.Equal(35, e.energyBar.valueCurrent);
		Assert.Equal(Color.red, bar.textureBarColor);
		int currency = Controller.GetCurrency();
		// Damage of 35 takes the health to zero, pays the reward once and counts one kill; a
		// second hit of 35 pays nothing more, and the creature can no longer be provoked.
		e.ApplyDamage(35);
		Assert.Equal(currency + e.rewardValue, Controller.GetCurrency());
		Assert.Equal(kills + 1, Controller.GetKills((int)e.Type));
		e.ApplyDamage(35);
		Assert.Equal(currency + e.rewardValue, Controller.GetCurrency());
		Assert.False(e.CanProvoke());
	}
}
