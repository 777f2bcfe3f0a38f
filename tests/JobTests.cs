using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the game, played through the example's scene and commands.
/// </summary>
public class JobTests
{
	static float Stamina { get { return Play.Game.staminaSlider.slider.value; } }

	[Fact]
	public void ANormalGameEndsWhenStaminaIsGoneAndEverySecondOneAsksForAnAd()
	{
		Play.Launch("normal");
		Assert.True(Play.Game.loadingPanel.activeSelf);
		Play.Do("wait 3.1");
		Assert.False(Play.Game.loadingPanel.activeSelf);
		Assert.True(Play.Game.joystick.activeSelf);
		Play.Do("wait 400");
		Assert.True(Play.Game.gameOverPanel.activeSelf);
		Assert.Equal("Game Over", Play.Game.gameOverLabel.text);
		Assert.Equal("death", Play.Game.player.animation.playing);
		Assert.True(Play.Game.upgradeButton.activeSelf);
		Assert.Equal(1, Controller.GetGamePlayCount());
		Assert.DoesNotContain("[ad]", Play.Screen.ToString());

		Play.Do("click RestartPressed");
		Play.Do("wait 3.1");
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
		Assert.Equal(start.x + 15f, Play.Shark.position.x, 0);
		Assert.Equal(Vector3.right, Play.Shark.forward);
		Play.Do("move 0 1");
		Play.Do("wait 1");
		Assert.Equal(30f, Play.Game.player.rigidbody.velocity.z, 1);
		Play.Do("release");
		Assert.Equal(0f, Play.Game.player.rigidbody.velocity.magnitude);

		Play.Do("hold up");
		Assert.Equal(30f, Play.Game.player.rigidbody.velocity.z, 1);
		Play.Do("letgo up");
		Assert.Equal(0f, Play.Game.player.rigidbody.velocity.magnitude);
		Play.Do("hold left");
		Play.Do("wait 20");
		Assert.Equal(Play.Game.player.xDownLimit, Play.Shark.position.x);
		Play.Do("letgo left");

		Transform cam = Camera.main.transform;
		Assert.Equal(Play.Shark.position + Vector3.right * 20f + Vector3.up * 8f, cam.position);
		Assert.Equal(Vector3.Normalize(Play.Shark.position - cam.position), cam.forward);
		Transform follower = Object.FindObjectsOfType<FollowTarget>()[0].transform;
		Vector3 trail = follower.position;
		Play.Do("wait 3");
		Assert.True(Vector3.Distance(follower.position, Play.Shark.position) < Vector3.Distance(trail, Play.Shark.position));
	}

	[Fact]
	public void EnemiesComeFromThePoolInBatchesAndGoBackWhenEatenAndOutOfSight()
	{
		Play.Launch("normal");
		Play.Do("wait 3.4");
		Assert.Empty(Play.Creatures(e => true));
		Play.Do("wait 0.2");
		Assert.Equal(38, Play.Pool.Length);
		int first = Play.Creatures(e => true).Length;
		Assert.InRange(first, 1, 5);
		foreach (Enemy e in Play.Creatures(e => e.Type != Constants.EnemyType.kEnemyEagle))
		{
			Assert.Contains(Play.SpawnPoints, p => p.position == e.transform.position && p.CompareTag("Occupied"));
		}
		Play.Do("wait 10");
		Assert.True(Play.Creatures(e => true).Length > first);

		Enemy eaten = Play.Hunt(e => e.extra == Constants.ExtraType.kExtraNone, 120f);
		Assert.Contains(eaten, Play.Pool);
		Play.Do("move 0 1");
		for (int i = 0; i < 500 && eaten.gameObject.activeSelf; i++)
		{
			Play.Do("wait 0.02");
		}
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
		Assert.NotNull(Play.Hunt(e => e.Type == Constants.EnemyType.kEnemyFemaleSwimmer, 150f));
		Assert.NotNull(Play.Hunt(e => e.Type == Constants.EnemyType.kEnemyFemaleSwimmer, 150f));
		Assert.Equal("Adventure Complete", Play.Game.adventuresPanel.titleLabel.text);
		Assert.Equal(3, Play.Game.adventuresPanel.starSprites.Count(s => s.activeSelf));
		Assert.True(Play.Game.adventuresPanel.nextButton.activeSelf);
		Assert.Equal(3, Controller.GetLevelStars(1));
		Assert.Equal(-1, Controller.GetLevelStars(2));
		Assert.Equal(2 * 60 + 200, Controller.GetCurrency());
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
		for (int i = 0; i < 3; i++)
		{
			Assert.NotNull(Play.Hunt(e => e.name.EndsWith("_anim_fbxBig"), 60f));
		}
		Assert.True(Play.Game.gameOverPanel.activeSelf);
		Assert.Equal("You Won!", Play.Game.gameOverLabel.text);
		Assert.Contains("[sound] win", Play.Screen.ToString());
		Assert.Equal(3, new[] { Controller.IsTurtleUnlocked(), Controller.IsDolphinUnlocked(), Controller.IsOrcaUnlocked(), Controller.IsOctopusUnlocked() }.Count(u => u));
	}
}
