/*
 * Runs one play session. Start reads the game type and any adventure targets; coroutines then hide
 * the loading panel after 3 seconds and, 0.5 seconds later, enable camera, radar and the enemy
 * generator. state runs from not started to started, paused or ended, and input and stamina are
 * handled only while started. Joystick and arrow keys both end in player.Move. In adventures each
 * counted kill lowers a per-target count, and all reaching zero ends the game with three stars.
 */
using UnityEngine;
using System.Collections;

public class GameController : MonoBehaviour
{
    public KTPlayer player;
    public EnemyGenerator enemyGenerator;
    public SoundManager soundManager;
    public KTSlider staminaSlider;
    public AdventuresPanel adventuresPanel;
    public GameObject pausePanel;
    public GameObject gameOverPanel;
    public GameObject messagePanel;
    public GameObject gameOverExtraItems;
    public GameObject loadingPanel;
    public GameObject joystick;
    public GameObject upgradeButton;
    public UILabel currencyLabel;
    public UILabel gameOverLabel;
    public UILabel msgLabel;
    public Transform gameOverSpriteTransform;
    public float gameOverNormalYPos = 60;
    public float gameOverSpecialYPos = 140;
    public float maxTerrainXPos;
    public float maxTerrainZPos;
    public GameObject bosses;
    public GameObject terrain;

    /// <summary>
    /// Set by the first GameController to wake; other code reaches it through SharedController.
    /// </summary>
    static GameController sharedInstance;

    bool isUsingControls;
    bool isUsingKeys;
    int collectedCurrency;
    int battleWonCount;
    int adventuresCompleteBonus;
    int msgBlinkCount;
    string gameOverMessage;
    Constants.GameState state;
    Constants.ExtraType adventuresExtra;
    Constants.EnemyType[] adventuresEnemyTypes;
    Constants.EnemyType adventuresEnemyParent;
    int[] adventuresCompleteValues;
    int extraCount;

    // Use this for initialization
    void Awake()
    {
        // Later instances leave the first in place; since Unity treats a destroyed object as equal
        // to null, the next scene's controller takes over once this one is destroyed.
        if (sharedInstance == null)
        {
            sharedInstance = this;
        }
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable so the handler is never attached twice.
        staminaSlider.SliderEmpty += SliderEmpty;
    }
    
    void OnDisable()
    {
        staminaSlider.SliderEmpty -= SliderEmpty;
    }

    void Start()
    {
        Controller.Init();
        isUsingControls = false;

        // The stamina bar starts from the stored game time.
        int val = Controller.GetGameTime();
        staminaSlider.Init(val);

        collectedCurrency = 0;
        battleWonCount = 0;
        adventuresCompleteBonus = 0;
        extraCount = 0;
        UpdateData(0);
        // Input and stamina stay off until state becomes started, in HideMessagePanel,
        // HideLoadingPanel or AdventuresPlayClicked, depending on platform and game type.
        state = Constants.GameState.kGameStateNotStarted;

        adventuresExtra = Constants.ExtraType.kExtraNone;
        adventuresEnemyParent = Constants.EnemyType.kEnemyNone;

        if (Controller.GetGameType() != Constants.GameType.kGameTypeAdventures)
        {
            Controller.UpdateGamePlayCount();
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                messagePanel.SetActive(true);
            }
            if (Controller.GetGameType() == Constants.GameType.kGameTypeBattles)
            {
                bosses.SetActive(true);
            }
        }
        else
        {
            Constants.AdventuresData data = Controller.GetAdventuresData();
            string heading = data.Heading();
            string description = data.Description();
            adventuresCompleteBonus = data.BonusValue();
            extraCount = data.ExtraCount();
            adventuresExtra = data.Extra();
            // Both arrays take the kill-count length and are filled by one loop, so TargetType
            // needs at least as many entries as KillCount; the first target type also goes to the
            // enemy generator.
            adventuresCompleteValues = new int[data.KillCount().Length];
            adventuresEnemyTypes = new Constants.EnemyType[data.TargetType().Length];
            adventuresEnemyParent = data.TargetType()[0];
            gameOverMessage = data.GetMessage();
            
            for (int i = 0; i < adventuresCompleteValues.Length; i++)
            {
                adventuresCompleteValues[i] = data.KillCount()[i];
                adventuresEnemyTypes[i] = data.TargetType()[i];
            }

            adventuresPanel.Init(Constants.AdventuresPanelType.kAdventuresPanelStart, "Adventure " + Controller.adventureNumber, heading, description, -1);
        }
        terrain.SetActive(true); 

        StartCoroutine(HideLoadingPanel());
    }

    IEnumerator HideLoadingPanel()
    {
        // A fixed 3-second loading screen comes before the joystick appears.
        yield return new WaitForSeconds(3.0f);
        loadingPanel.SetActive(false);
        joystick.SetActive(true);

        if (Controller.GetGameType() != Constants.GameType.kGameTypeAdventures)
        {
            // On mobile the message panel stays another 4.5 seconds and play starts when it
            // closes; elsewhere play starts here, while adventures wait for AdventuresPlayClicked.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                messagePanel.SetActive(true);
                StartCoroutine(HideMessagePanel());
            }
            else
            {
                state = Constants.GameState.kGameStateStarted;
                messagePanel.SetActive(false);
            }
            if (Controller.GetGameType() == Constants.GameType.kGameTypeBattles)
            {
                soundManager.PlayBattleStartSound();
            }
        }
        
        player.rigidbody.constraints = RigidbodyConstraints.FreezeRotation;

        // Enemy generation starts inside EnableComps, 0.5 seconds after this, so enemies appear
        // about 3.5 seconds after Start.
        StartCoroutine(EnableComps());
        StartCoroutine(player.PlayStartingSound());
    }

    IEnumerator EnableComps()
    {
        yield return new WaitForSeconds(0.5f);
        Camera.main.GetComponent<KTCamera>().enabled = true;
        player.GetComponent<RadarSystem>().enabled = true;
        CallEnemyGenerator();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Stamina drains and keys are read only in the started state; Escape returns to the menu
        // in any state.
        if (CanInteract && HasGameStarted)
        {
            staminaSlider.UpdateSlider();
            CheckKeyboardControls();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            HomePressed();
        }
	}

    void OnDestroy()
    {
        // Only the instance that registered itself destroys it, so a second controller's removal
        // leaves the first alone.
        if (sharedInstance == this)
        {
            Destroy(sharedInstance);
        }
    }

    /// <summary>
    /// Raised by the stamina slider when it runs out; the player dies and the session ends.
    /// </summary>
    void SliderEmpty()
    {
        player.Die();
        ShowGameOverItems();
    }

    void BattleWon()
    {
        // ShowGameOverItems ends the session at most once; the label and the win sound follow on
        // every call.
        ShowGameOverItems();
        gameOverLabel.text = "You Won!";
        soundManager.PlayWinSound();
    }

    /// <summary>
    /// Runs at most once per session, since the first call sets state to ended. In adventures,
    /// stars of 3 mean every target was met, and the default -1, as from SliderEmpty, takes the
    /// failed path.
    /// </summary>
    void ShowGameOverItems(int stars = -1)
    {
        if (state != Constants.GameState.kGameStateEnded)
        {
            state = Constants.GameState.kGameStateEnded;
            enemyGenerator.StopGeneration();
            if (Controller.GetGameType() == Constants.GameType.kGameTypeAdventures)
            {
                if (stars == 3)
                {
                    UpdateData(adventuresCompleteBonus);
                    Controller.UpdateCurrency(adventuresCompleteBonus);
                    adventuresPanel.Init(Constants.AdventuresPanelType.kAdventuresPanelCompleted, "Adventure Complete", string.Empty, gameOverMessage, 3);
                    Controller.UnlockAdventure(Controller.adventureNumber + 1);
                    Controller.SetAventureStars(Controller.adventureNumber, 3);
                    player.BecomeIdle(true);
                    soundManager.PlayWinSound();
                }
                else
                {
                    adventuresPanel.Init(Constants.AdventuresPanelType.kAdventuresPanelFailed, "Adventure Failed", string.Empty, "Try Again Shark", 0);
                    soundManager.PlayLoseSound();
                }
            }
            else
            {
                gameOverPanel.SetActive(true);

                int strength = Controller.GetStrengthPoints();
                int speed = Controller.GetSpeedPoints();
                int stamina = Controller.GetStaminaPoints();
                
                // The upgrade button hides once strength, speed and stamina have all reached 10.
                if (strength >= 10 && speed >= 10 && stamina >= 10)
                {
                    upgradeButton.SetActive(false);
                }
                UpdateGameOverUI();
            }

            int val = Controller.GetGamePlayCount();
            // An interstitial follows each even play count from 2, e.g. plays 2, 4 and 6 but not 1
            // or 3.
            if (val % 2 == 0 && val > 1)
            {
                AdManager.ShowInterstial(false);
            }
        }
    }

    void UpdateGameOverUI()
    {
        gameOverSpriteTransform.localPosition = new Vector3(gameOverSpriteTransform.localPosition.x,
                                                            gameOverNormalYPos, gameOverSpriteTransform.localPosition.z);
    }

    void LoadLevel(string levelName)
    {
        // Unpausing first restores Time.timeScale to 1, so the next scene does not load frozen.
        if (pausePanel.activeSelf)
        {
            PauseGame(false);
        }

        if (gameOverPanel.activeSelf)
        {
            gameOverPanel.SetActive(false);
        }

        if (adventuresPanel.gameObject.activeSelf)
        {
            adventuresPanel.gameObject.SetActive(false);
        }

        messagePanel.SetActive(true);
        Resources.UnloadUnusedAssets();
        Application.LoadLevel(levelName);
    }

    IEnumerator HideMessagePanel()
    {
        yield return new WaitForSeconds(4.5f);
        messagePanel.SetActive(false);
        state = Constants.GameState.kGameStateStarted;
    }

    /// <summary>
    /// Setting isUsingControls makes CheckKeyboardControls ignore the arrow keys until the stick is
    /// released.
    /// </summary>
    void On_JoystickMoveStart(MovingJoystick move)
    {
        if (CanInteract && HasGameStarted)
        {
            Move(new Vector2(move.joystickValue.x, move.joystickValue.y), move.joystickAxis.y);
            isUsingControls = true;
        }
    }

    void On_JoystickMove(MovingJoystick move)
    {
        if (CanInteract && HasGameStarted)
        {
            Move(new Vector2(move.joystickValue.x, move.joystickValue.y), move.joystickAxis.y);
        }
    }

    void On_JoystickMoveEnd(MovingJoystick move)
    {
        if (CanInteract && HasGameStarted)
        {
            player.Move(Vector2.zero, Constants.PlayerState.kPlayerIdle);
            isUsingControls = false;
        }
    }

    void Move(Vector2 movingVal, float yAxis)
    {
        Constants.PlayerState playerState = Constants.PlayerState.kPlayerWalking;
        float runningYAxisVal = 0.5f;
        // A forward axis of 0.5 or more runs, e.g. 0.7 runs and 0.3 walks; the arrow keys pass 1
        // for up, so up always runs.
        if (yAxis >= runningYAxisVal)
        {
            playerState = Constants.PlayerState.kPlayerRunning;
        }

        player.Move(movingVal, playerState);
    }

    void CheckKeyboardControls()
    { 
        if (!isUsingControls)
        {
            // Each axis is +1, 0 or -1, with opposite keys cancelling; e.g. up and right gives (1,
            // 1).
            Vector2 keysValue = new Vector2((Input.GetKey(KeyCode.RightArrow) ? 1 : 0) - (Input.GetKey(KeyCode.LeftArrow) ? 1 : 0),
                (Input.GetKey(KeyCode.UpArrow) ? 1 : 0) - (Input.GetKey(KeyCode.DownArrow) ? 1 : 0));
            if (keysValue != Vector2.zero)
            {
                Move(keysValue, keysValue.y);
                isUsingKeys = true;
            }
            else if (isUsingKeys)
            {
                // isUsingKeys sends the idle command once on release, not on every frame without
                // keys.
                player.Move(Vector2.zero, Constants.PlayerState.kPlayerIdle);
                isUsingKeys = false;
            }
        }
    }

    public static GameController SharedController()
    {
        return sharedInstance;
    }

    public bool UsingControls
    {
        get { return isUsingControls; }
    }

    /// <summary>
    /// The enum's underlying integer value.
    /// </summary>
    public int GetEnemyTypeNumber(Constants.EnemyType type)
    {
        return (int)type;
    }

    /// <summary>
    /// Returns an empty string for every type.
    /// </summary>
    public string GetEnemyTag(Constants.EnemyType type)
    {
        return string.Empty;
    }

    public void UpdateData(int val, Constants.EnemyType type = Constants.EnemyType.kEnemyNone, 
        Constants.ExtraType extra = Constants.ExtraType.kExtraNone)
    {
        collectedCurrency += val;
        currencyLabel.text = collectedCurrency.ToString();

        // Only positive gains in an adventure count toward its targets.
        if (val > 0 && Controller.GetGameType() == Constants.GameType.kGameTypeAdventures)
        {
            UpdateAdventuresCount(type, extra);
        }
    }

    /// <summary>
    /// Counts a mate adventure's goal as an eagle kill with the mate extra, so only a target listed
    /// as eagle can match it.
    /// </summary>
    public void CheckForMateAdventure()
    {
        if (adventuresExtra == Constants.ExtraType.kExtraMate)
        {
            UpdateAdventuresCount(Constants.EnemyType.kEnemyEagle, adventuresExtra);
        }
    }

    public void ReduceEnemies(Enemy enemy)
    {
        enemyGenerator.ReduceEnemies(enemy);
    }

    /// <summary>
    /// Time.timeScale 0 halts scaled time, so WaitForSeconds delays, deltaTime motion and the
    /// generator's repeating invoke all stop; unpausing always sets the started state.
    /// </summary>
    public void PauseGame(bool isPaused)
    {
        if (isPaused)
        {
            state = Constants.GameState.kGameStatePaused;
            Time.timeScale = 0.0f;
        }
        else
        {
            state = Constants.GameState.kGameStateStarted;
            Time.timeScale = 1.0f;
        }

        pausePanel.SetActive(isPaused);
    }

    public void HomePressed()
    {
        LoadLevel("MenuScene");
    }

    public void RestartPressed()
    {
        LoadLevel(Application.loadedLevelName);
    }

    public void ApplyPlayerDamage(int damageValue)
    {
        staminaSlider.UpdateSliderValue(damageValue);
    }

    /// <summary>
    /// The win fires only when the count equals battleEnemyCount exactly, so it happens once.
    /// </summary>
    void UpdateBattleWonCount()
    {
        battleWonCount++;
        if (battleWonCount == Controller.battleEnemyCount)
        {
            BattleWon();
        }
    }

    /// <summary>
    /// Registers a kill against the first matching target only. A target matches its own type when
    /// the extra equals the adventure's extra, and a male, land or beach target also takes a kill
    /// of any type whose extra is on-land or on-beach.
    /// </summary>
    void UpdateAdventuresCount(Constants.EnemyType type, Constants.ExtraType extra)
    {
        for (int i = 0; i < adventuresEnemyTypes.Length; i++)
        { 
            if (adventuresEnemyTypes[i] == type && extra == adventuresExtra)
            { 
                RegisterAdventure(type, i);
                break;
            }
            else
            { 
                if (adventuresEnemyTypes[i] == Constants.EnemyType.kEnemyFemaleSwimmer)
                { 
                    if (type == Constants.EnemyType.kEnemyFemaleSwimmer && extra == adventuresExtra)
                    {
                        print("adventuresEnemyTypes[i]= " + adventuresEnemyTypes[i] + " extra= " + extra + " type= " + type);
                        RegisterAdventure(type, i);
                        break;
                    }
                }
                else if (adventuresEnemyTypes[i] == Constants.EnemyType.kEnemyMale || 
                            adventuresEnemyTypes[i] == Constants.EnemyType.kEnemyFemaleLand || 
                            adventuresEnemyTypes[i] == Constants.EnemyType.kEnemyFemaleBeach)
                {
                    if ((extra == Constants.ExtraType.kExtraOnLand || extra == Constants.ExtraType.kExtraOnBeach))
                    {
                        print("adventuresEnemyTypes[i]= " + adventuresEnemyTypes[i] + " extra= " + extra + " type= " + type);
                        RegisterAdventure(type, i);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts stop at zero, and the adventure ends when they all sum to zero; e.g. counts {2, 1}
    /// end after two kills for the first target and one for the second, calling
    /// ShowGameOverItems(3).
    /// </summary>
    void RegisterAdventure(Constants.EnemyType type, int index)
    {
        if (adventuresCompleteValues[index] > 0)
        {
            adventuresCompleteValues[index]--;
        }
        if (ShouldEndAdventure())
        { 
            ShowGameOverItems(3);
        }
    }

    bool ShouldEndAdventure()
    {
        int val = 0;
        for (int i = 0; i < adventuresCompleteValues.Length; i++)
        { 
            val += adventuresCompleteValues[i];
        }

        if (val == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Before play starts, the button dismisses the intro panel and begins play; afterwards it
    /// advances adventureNumber, capped at maxAdventures, and reloads the scene.
    /// </summary>
    public void AdventuresPlayClicked()
    {
        if (!HasGameStarted)
        {
            messagePanel.SetActive(false);
            adventuresPanel.gameObject.SetActive(false);
            state = Constants.GameState.kGameStateStarted;
        }
        else
        {
            if (Controller.adventureNumber < Controller.maxAdventures)
            {
                Controller.adventureNumber++;
            }
            RestartPressed();
        }
    }

    public void PlayBackgroundSound(bool isDay)
    {
        soundManager.PlayBackgroundSound(isDay);
    }

    /// <summary>
    /// Reached through EnableComps; passes the adventure extra, extra count and first target type,
    /// which are none or zero outside adventures.
    /// </summary>
    public void CallEnemyGenerator()
    {
        enemyGenerator.Init(adventuresExtra, extraCount, adventuresEnemyParent);
    }

    public void UpgradesPressed()
    {
        Controller.shouldSwitchToUpgrades = true;
        HomePressed();
    }

    /// <summary>
    /// Shows the kill message, starts it blinking and counts the boss toward a battle win.
    /// </summary>
    public void ShowBossKill()
    {
        msgBlinkCount = 0;
        msgLabel.gameObject.SetActive(true);
        StartCoroutine(ShowMsg(false));
        UpdateBattleWonCount();
    }

    /// <summary>
    /// Each step waits 0.2 seconds, sets visibility and starts the next step with the opposite
    /// value; after ten steps, about 2 seconds, the label is hidden. A second call resets the
    /// shared counter while the first chain still runs.
    /// </summary>
    IEnumerator ShowMsg(bool show)
    {
        yield return new WaitForSeconds(0.2f);
        msgLabel.gameObject.SetActive(show);
        msgBlinkCount++;
        if (msgBlinkCount < 10)
        {
            AlterBlinking(show);
        }
        else
        {
            msgLabel.gameObject.SetActive(false);
        }
    }

    void AlterBlinking(bool show)
    {
        StartCoroutine(ShowMsg(!show));
    }

    /// <summary>
    /// True only in the started state, not while paused, ended or not yet started.
    /// </summary>
    public bool CanInteract
    {
        get
        {
            if (state == Constants.GameState.kGameStateStarted)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// True once play has begun, including paused and ended states.
    /// </summary>
    public bool HasGameStarted
    {
        get
        {
            if (state == Constants.GameState.kGameStateNotStarted)
            {
                return false;
            }

            return true;
        }
    }
}
