/*
 * Builds the whole game scene in code as a tree of GameObjects. Small helpers make named objects
 * at world positions and add colliders, sounds, labels and point groups, and Creature assembles a
 * complete enemy with its child objects. Build lays out the ground, sea, shark, camera, effects,
 * inactive creature prefabs, the enemy generator with its spawn points, the bosses and the UI. It
 * creates GameController last, so every object it refers to already exists.
 */
using UnityEngine;

/// <summary>
/// The game scene as the Unity editor would hold it, made of the project's real classes. The art is
/// missing: materials, meshes and clips are blank placeholders. Everything stands at height 0, the
/// creatures' minYPos included, so distances are measured across the ground.
/// </summary>
public static class GameScene
{
	public const string Name = "GameScene";

	/// <summary>
	/// These are built once, on the class's first use. Every male creature's renderer gets this
	/// same array and every other creature gets femaleMats, so changing an element changes the
	/// looks of them all.
	/// </summary>
	static readonly Material[] maleMats = { Mat("male_a"), Mat("male_b"), Mat("male_c") };
	static readonly Material[] femaleMats = { Mat("female_a"), Mat("female_b"), Mat("female_c") };

	static Material Mat(string name)
	{
		// The Material constructor names it after the shader, so the real name is set afterwards.
		Material m = new Material(Shader.Find("Diffuse"));
		m.name = name;
		return m;
	}

	static AudioClip Clip(string name)
	{
		// This is 44100 samples at 44100 Hz, so every clip made here is 1 s long, and
		// AudioSource.isPlaying stays true for that long after Play.
		return AudioClip.Create(name, 44100, 1, 44100, false);
	}

	static GameObject Make(string name, Transform parent, Vector3 position, bool active = true)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		// The position is set after the parent and is a world position, so a child lands at the
		// given point wherever its parent stands; the object is switched on or off last.
		g.transform.position = position;
		g.SetActive(active);
		return g;
	}

	static AudioSource Sound(GameObject g, string clip)
	{
		AudioSource source = g.AddComponent<AudioSource>();
		// With a null name the source has no clip, and its Play prints nothing until a clip is
		// assigned.
		source.clip = clip == null ? null : Clip(clip);
		return source;
	}

	static UILabel Label(string name, Transform parent, string text, bool active = true)
	{
		UILabel label = Make(name, parent, Vector3.zero, active).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	static BoxCollider Box(GameObject g, Vector3 center, Vector3 size)
	{
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		return box;
	}

	static Transform Points(string name, params Vector3[] points)
	{
		// The group is a root at the origin, so each point's world position is exactly the vector
		// passed in. Each point's MeshRenderer lets isVisible tell whether the main camera's view
		// cone and far plane take it in.
		Transform group = Make(name, null, Vector3.zero).transform;
		foreach (Vector3 p in points)
		{
			Make(name + "Point", group, p).AddComponent<MeshRenderer>();
		}
		return group;
	}

	// A creature: its body with Enemy, animation, sounds, box and rigidbody; children for the health
	// bar, the line-cast end and the looks.
	static Enemy Creature(string name, Transform parent, Vector3 pos, bool active, Constants.EnemyType type, Constants.ExtraType extra,
		int health, int reward, bool canAttack, int damage, int speed, GameObject[] blood)
	{
		GameObject g = Make(name, parent, pos, active);
		Enemy e = g.AddComponent<Enemy>();
		e.type = type;
		e.extra = extra;
		e.maxHealth = health;
		e.rewardValue = reward;
		e.canAttack = canAttack;
		e.damageValue = damage;
		e.speed = speed;
		e.runAnimSpeed = 1f;
		e.minYPos = 0f;
		e.idleAnimName = new string[] { "idle", "idle2" };
		e.deathAnimName = "death";
		e.runningAnimName = "run";
		e.attackAnimName = "attack";
		e.swimmingAnimName = "swim";
		e.danceAnimName = string.Empty;
		e.bloodEffects = blood;
		// Vector3 is a struct, so running and swimming get equal but separate values: a centre 1
		// up and a 2 by 2 by 3 box whose bottom sits at height 0.
		e.runningCenter = e.swimmingCenter = new Vector3(0f, 1f, 0f);
		e.runningSize = e.swimmingSize = new Vector3(2f, 2f, 3f);
		Box(g, e.runningCenter, e.runningSize);
		g.AddComponent<Rigidbody>().drag = 5f;
		g.AddComponent<Animation>();
		// The death source starts without a clip, and the creature's one death clip is kept apart
		// in deathClips; the attack clip goes straight into its source.
		e.deathSource = Sound(g, null);
		e.deathClips = new AudioClip[] { Clip(name + "_death") };
		e.attackSource = Sound(g, name + "_attack");
		// Positions are world positions, so pos is added: a boss at (-60, 0, -60) gets its bar at
		// (-60, 3, -60).
		e.energyBar = Make("EnergyBar", g.transform, pos + Vector3.up * 3f).AddComponent<EnergyBar>();
		e.energyBar.gameObject.AddComponent<EnergyBarToolkit.FilledRenderer3D>();
		// The end is 1 up and 3 along +z from pos, 1.5 past the front of the 3-long box; the boss
		// at (60, 0, -130) gets (60, 1, -127).
		e.lineCastEnd = Make("LineCastEnd", g.transform, pos + new Vector3(0f, 1f, 3f)).transform;
		GameObject looks = Make("Body", g.transform, pos);
		looks.AddComponent<MeshRenderer>();
		EnemyRenderer r = looks.AddComponent<EnemyRenderer>();
		r.parent = e;
		// Only kEnemyMale counts as male; every other type, bosses and the mate included, takes
		// the female materials.
		r.isMale = type == Constants.EnemyType.kEnemyMale;
		r.mats = r.isMale ? maleMats : femaleMats;
		return e;
	}

	public static void Build()
	{
		const Constants.ExtraType none = Constants.ExtraType.kExtraNone;

		// The ground: land to the north, the beach at z = 0, the sea to the south.
		GameObject terrain = Make("Terrain", null, Vector3.zero, false);
		terrain.tag = "Terrain";
		// The box spans y -10 to 0, so its top is the ground at height 0, and x and z -250 to 250,
		// the half-width later given as maxTerrainXPos and maxTerrainZPos. The terrain object
		// starts inactive.
		Box(terrain, new Vector3(0f, -5f, 0f), new Vector3(500f, 10f, 500f));
		GameObject sea = Make("Sea", null, new Vector3(0f, 0f, -140f));
		sea.tag = "Water";
		// Centred at z -140 and 240 deep, the trigger covers z -260 to -20 and y -5 to 0, stopping
		// 20 short of the beach line.
		Box(sea, new Vector3(0f, -2.5f, 0f), new Vector3(500f, 5f, 240f)).isTrigger = true;

		// z -30 lies inside the sea trigger, 10 past its edge at -20.
		GameObject shark = Make("Shark", null, new Vector3(0f, 0f, -30f));
		shark.tag = "Player";
		KTPlayer player = shark.AddComponent<KTPlayer>();
		player.startingSource = Sound(shark, "shark_roar");
		shark.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
		Box(shark, new Vector3(0f, 1f, 0f), new Vector3(3f, 2f, 6f));
		shark.AddComponent<Animation>();
		shark.AddComponent<RadarSystem>().enabled = false;

		// This is 20 behind the shark's z of -30 and 8 up, the pose KTCamera's defaults of
		// distance 20 and height 8 give a shark facing +z, so turning following on does not move
		// the view.
		GameObject cam = Make("Main Camera", null, new Vector3(0f, 8f, -50f));
		cam.tag = "MainCamera";
		Camera camera = cam.AddComponent<Camera>();
		// Renderer.isVisible counts only objects within 120. The beach point (0, 0, 5) is about 56
		// away, while every island point is farther than 120.
		camera.farClipPlane = 120f;
		cam.transform.LookAt(shark.transform);
		KTCamera follow = cam.AddComponent<KTCamera>();
		follow.target = shark.transform;
		follow.enabled = false;

		FollowTarget trail = Make("Follower", null, new Vector3(0f, 0f, -36f)).AddComponent<FollowTarget>();
		trail.target = shark.transform;

		GameObject effects = Make("Effects", null, Vector3.zero);
		effects.AddComponent<EffectsHandler>().rainEffects = new GameObject[] { Make("Rain", effects.transform, Vector3.zero, false), Make("Storm", effects.transform, Vector3.zero, false) };

		// Prefabs: inactive objects that the scene holds and never wakes.
		GameObject prefabs = Make("Prefabs", null, Vector3.zero, false);
		GameObject[] blood = { Make("Blood", prefabs.transform, Vector3.zero) };
		Enemy male = Creature("male", prefabs.transform, Vector3.zero, false, Constants.EnemyType.kEnemyMale, Constants.ExtraType.kExtraOnBeach, 20, 50, false, 0, 250, blood);
		male.danceAnimName = "dance";
		// Waypoints are offsets from where StartMove is called: at splineMove's default speed 2
		// the male walks 8 east in 4 s, returns in another 4 s and repeats.
		male.gameObject.AddComponent<SWS.splineMove>().waypoints = new Vector3[] { new Vector3(8f, 0f, 0f), Vector3.zero };
		// These are the nine prefabs handed to the generator; the mate and the bosses are kept out
		// of this list.
		Enemy[] enemies = {
			male,
			Creature("female_swimmer", prefabs.transform, Vector3.zero, false, Constants.EnemyType.kEnemyFemaleSwimmer, none, 20, 60, false, 0, 250, blood),
			Creature("female_beach", prefabs.transform, Vector3.zero, false, Constants.EnemyType.kEnemyFemaleBeach, Constants.ExtraType.kExtraOnBeach, 20, 50, false, 0, 250, blood),
			Creature("female_land", prefabs.transform, Vector3.zero, false, Constants.EnemyType.kEnemyFemaleLand, Constants.ExtraType.kExtraOnLand, 20, 50, false, 0, 250, blood),
			Creature("small_shark", prefabs.transform, Vector3.zero, false, Constants.EnemyType.kEnemySmallShark, none, 60, 100, true, 2, 400, blood),
			Creature("big_shark", prefabs.transform, Vector3.zero, false, Constants.EnemyType.kEnemyBigShark, none, 100, 200, true, 4, 400, blood),
			Creature("eagle", prefabs.transform, Vector3.zero, false, Constants.EnemyType.kEnemyEagle, none, 40, 150, true, 2, 500, blood),
			Creature("turtle", prefabs.transform, Vector3.zero, false, Constants.EnemyType.kEnemyTurtle, none, 60, 120, true, 2, 300, blood),
			Creature("dolphin", prefabs.transform, Vector3.zero, false, Constants.EnemyType.kEnemyDolphin, none, 60, 120, false, 0, 450, blood)
		};

		GameObject generatorObject = Make("EnemyGenerator", null, Vector3.zero);
		EnemyGenerator generator = generatorObject.AddComponent<EnemyGenerator>();
		generator.enemyPool = Make("EnemyPool", generatorObject.transform, Vector3.zero).transform;
		generator.enemies = enemies;
		generator.mate = Creature("mate", prefabs.transform, Vector3.zero, false, Constants.EnemyType.kEnemyDolphin, Constants.ExtraType.kExtraMate, 60, 120, false, 0, 450, blood);
		generator.placementDifference = 50f;
		generator.maxMale = 6;
		generator.maxFemaleSwimmer1 = 8;
		generator.maxFemaleBeach = 2;
		generator.maxFemaleLand = 2;
		generator.maxSmallShark = 6;
		generator.maxBigShark = 2;
		generator.maxEagle = 4;
		generator.maxTurtles = 4;
		generator.maxDolphins = 4;
		// Every water point lies at z -60 or below, inside the sea trigger.
		generator.waterPoints = Points("WaterPoints", new Vector3(-120f, 0f, -60f), new Vector3(-60f, 0f, -90f), new Vector3(0f, 0f, -120f), new Vector3(60f, 0f, -90f),
			new Vector3(120f, 0f, -60f), new Vector3(-90f, 0f, -150f), new Vector3(90f, 0f, -150f), new Vector3(0f, 0f, -70f));
		// Beach points alternate z -5 and 5 around the beach line at z 0, from x -120 to 160.
		generator.beachPoints = Points("BeachPoints", new Vector3(-120f, 0f, -5f), new Vector3(-80f, 0f, 5f), new Vector3(-40f, 0f, -5f), new Vector3(0f, 0f, 5f),
			new Vector3(40f, 0f, -5f), new Vector3(80f, 0f, 5f), new Vector3(120f, 0f, -5f), new Vector3(160f, 0f, 5f));
		generator.islandPoints = Points("IslandPoints", new Vector3(-100f, 0f, 80f), new Vector3(-30f, 0f, 120f), new Vector3(40f, 0f, 90f), new Vector3(110f, 0f, 130f));
		generator.marineLifePoints = Points("MarineLifePoints", new Vector3(-150f, 0f, -100f), new Vector3(-50f, 0f, -170f), new Vector3(30f, 0f, -160f),
			new Vector3(150f, 0f, -110f), new Vector3(-20f, 0f, -100f), new Vector3(100f, 0f, -40f));

		// The bosses of the battles.
		GameObject bosses = Make("Bosses", null, Vector3.zero, false);
		// The three arrays are read together by index, so they must keep the same length and
		// order: boss i gets name i, type i and place i.
		string[] bossNames = { "turtle_anim_fbxBig", "dolphin_anim_fbxBig", "orca_anim_fbxBig", "octopus_anim_fbxBig" };
		Constants.EnemyType[] bossTypes = { Constants.EnemyType.kEnemyTurtle, Constants.EnemyType.kEnemyDolphin, Constants.EnemyType.kEnemyOrca, Constants.EnemyType.kEnemyOctopus };
		Vector3[] bossPlaces = { new Vector3(-60f, 0f, -60f), new Vector3(60f, 0f, -60f), new Vector3(-60f, 0f, -130f), new Vector3(60f, 0f, -130f) };
		for (int i = 0; i < bossNames.Length; i++)
		{
			// Each boss is built active, but under the inactive Bosses root it is not active in
			// the hierarchy until that root is switched on. All four share health 120, reward 500,
			// damage 4 and speed 400.
			Creature(bossNames[i], bosses.transform, bossPlaces[i], true, bossTypes[i], none, 120, 500, true, 4, 400, blood).createdAtRunTime = false;
		}

		// The screen.
		Transform ui = Make("UI", null, Vector3.zero).transform;
		// Only the loading panel starts active; the message, pause, game-over and adventures
		// panels start hidden.
		GameObject loading = Make("LoadingPanel", ui, Vector3.zero);
		Label("LoadingLabel", loading.transform, "Loading...");
		GameObject message = Make("MessagePanel", ui, Vector3.zero, false);
		Label("MessageLabel", message.transform, "Touch to Play");
		GameObject pause = Make("PausePanel", ui, Vector3.zero, false);
		Label("PauseLabel", pause.transform, "Paused");
		GameObject gameOver = Make("GameOverPanel", ui, Vector3.zero, false);
		GameObject adventures = Make("AdventuresPanel", ui, Vector3.zero, false);
		AdventuresPanel panel = adventures.AddComponent<AdventuresPanel>();
		panel.titleLabel = Label("TitleLabel", adventures.transform, string.Empty);
		panel.headingLabel = Label("HeadingLabel", adventures.transform, string.Empty);
		panel.descriptionLabel = Label("DescriptionLabel", adventures.transform, string.Empty);
		panel.starSprites = new GameObject[] { Make("Star1", adventures.transform, Vector3.zero), Make("Star2", adventures.transform, Vector3.zero), Make("Star3", adventures.transform, Vector3.zero) };
		panel.playButton = Make("PlayButton", adventures.transform, Vector3.zero);
		panel.nextButton = Make("NextButton", adventures.transform, Vector3.zero);
		panel.retryButton = Make("RetryButton", adventures.transform, Vector3.zero);
		panel.homeButton = Make("HomeButton", adventures.transform, Vector3.zero);
		GameObject slider = Make("StaminaSlider", ui, Vector3.zero);
		KTSlider stamina = slider.AddComponent<KTSlider>();
		// Status reads this UISlider's fill to report the stamina seconds left.
		stamina.slider = slider.AddComponent<UISlider>();

		GameObject sounds = Make("SoundManager", null, Vector3.zero);
		SoundManager soundManager = sounds.AddComponent<SoundManager>();
		soundManager.source = Sound(sounds, null);
		soundManager.battleStartClip = Clip("battle_start");
		soundManager.winClip = Clip("win");
		soundManager.loseClip = Clip("lose");
		soundManager.dayClip = Clip("day_waves");
		soundManager.nightClip = Clip("night_waves");

		GameController gc = Make("GameController", null, Vector3.zero).AddComponent<GameController>();
		gc.player = player;
		gc.enemyGenerator = generator;
		gc.soundManager = soundManager;
		gc.staminaSlider = stamina;
		gc.adventuresPanel = panel;
		gc.pausePanel = pause;
		gc.gameOverPanel = gameOver;
		gc.messagePanel = message;
		gc.gameOverExtraItems = Make("GameOverExtraItems", gameOver.transform, Vector3.zero, false);
		gc.loadingPanel = loading;
		gc.joystick = Make("Joystick", ui, Vector3.zero, false);
		gc.upgradeButton = Make("UpgradeButton", gameOver.transform, Vector3.zero);
		// Status describes this label's parent as the screen, so the label must stay a direct
		// child of UI for the whole screen to be reported.
		gc.currencyLabel = Label("CurrencyLabel", ui, "0");
		gc.gameOverLabel = Label("GameOverLabel", gameOver.transform, "Game Over");
		gc.msgLabel = Label("MsgLabel", ui, "New Creature Unlocked!", false);
		gc.gameOverSpriteTransform = Make("GameOverSprite", gameOver.transform, Vector3.zero).transform;
		gc.maxTerrainXPos = 250f;
		gc.maxTerrainZPos = 250f;
		gc.bosses = bosses;
		gc.terrain = terrain;
	}
}
