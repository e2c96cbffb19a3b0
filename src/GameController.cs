/*
 * Runs one level's play session: once the level loader reports its objects loaded, it counts
 * tagged coins, keys, exits and enemies, picks one mission from what exists and shows progress
 * text. Pickup and kill callbacks and exit contact update counters and call OnLevelComplete when
 * the mission's goal is met, while OnLevelFailed is the losing path. Both end paths go through
 * GameOverDelay, which switches to GameOver so later end calls are ignored, then fills the end
 * menu and may show an interstitial ad. Pausing sets time scale to zero, and each scene load here
 * resets it to one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using I2.Loc;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// One mission is picked per level by priority in GameInit; None remains when the level has no
    /// keys, exits, enemies or coins, and then no counter path in this class completes the level.
    /// </summary>
    public enum GameMission
    {
        None,
        FindKeys,
        FindKeysAndExit,
        FindExit,
        DestroyEnemies,
        FindTreasures,
    }

    public enum GameState
	{
		Playing,
		GameOver,
	}


	/// <summary>
	/// Assigned in Start, so it is null until this component's Start has run.
	/// </summary>
	public static GameController Instance;

	public string menuSceneName;
	public string levelEditorSceneName;
	public BoxCollider2D deathTrigger;
	public BaseMenu gameOverMenu;
	public BaseMenu pauseMenu;
	public Text targetText;
    public Text endText;
    public Text resultText;
    public GameObject rateTab;
    public Button[] rateButtons;
    public Sprite[] rateSprites;
    public GameObject mobileControls;
    public GameObject editorButtonPause;
    public GameObject editorButtonEnd;
    public ControlButton jumpButton;
    public ControlButton attackButton;
    public Joystick moveJoystick;

    const string MY_INTERSTISIALS_ANDROID_UNIT_ID = "ca-app-pub-XXXXXXXXXXXXXXXX/ANDROID_UNIT_ID";
    const string MY_INTERSTISIALS_IOS_UNIT_ID = "ca-app-pub-XXXXXXXXXXXXXXXX/IOS_UNIT_ID";

	/// <summary>
	/// Totals are counted once in GameInit from tagged objects; the running counts below are
	/// compared against them.
	/// </summary>
	private int totalCoins;
    private int totalEnemies;
    private int totalKeys;
    
    private int coins;
    private int keys;
    private int enemiesLeft;
    private GameState gameState;
    private GameMission mission;
    /// <summary>
    /// Read only in GameInit; when false the player's input is not bound to the on-screen joystick
    /// and buttons.
    /// </summary>
    public bool enableMobileInput = true;

    /// <summary>
    /// -1 means no rating chosen; SubmitRating saves only values of 1 or more.
    /// </summary>
    private int levelRating = -1;

    void Start ()
	{

        Instance = this;

		// Subscribing before LoadLevel means the event cannot be missed if LoadLevel raises it
		// during the call.
		LevelLoader.OnLevelObjectsLoaded += GameInit;

        LevelLoader.Instance.LoadLevel ();
        // local_game defaults to 1, so when the key was never stored the level is treated as local
        // and the editor button is shown.
        if (PlayerPrefs.GetInt("local_game",1) == 1)
        {
            editorButtonPause.SetActive(true);
        }else
        {
            editorButtonPause.SetActive(false);
        }

        if (!GoogleMobileAd.IsInited)
        {
            GoogleMobileAd.Init();
        }

        // Set test devices to get test ad
        GoogleMobileAd.AddTestDevice("TEST_DEVICE_ID");

        // Set Interstisials UnitID for each platform
        GoogleMobileAd.SetInterstisialsUnitID(MY_INTERSTISIALS_ANDROID_UNIT_ID, MY_INTERSTISIALS_IOS_UNIT_ID, string.Empty);
        GoogleMobileAd.OnInterstitialOpened += OnInterstisialsOpen;

        // Random.Range with int arguments excludes the upper bound, so it returns 0 or 1, giving a
        // one-in-two chance of requesting an ad, and only when no_ads is 0.
        bool showAds = PlayerPrefs.GetInt("no_ads", 0) == 0;
        if (UnityEngine.Random.Range(0, 2) == 1 && showAds)
        {
            GoogleMobileAd.LoadInterstitialAd();
        }
    }

    /// <summary>
    /// An ad opening during play pauses the game; from the end screen the state is GameOver and
    /// nothing changes.
    /// </summary>
    void OnInterstisialsOpen()
    {
        if (gameState == GameState.Playing) SetPaused(true);
    }

    void GameInit ()
	{
        GameObject player = GameObject.FindWithTag("Player");


        if (enableMobileInput && player)
        {
            player.GetComponent<CharacterInput>().SetMobileInputEnabled(moveJoystick, jumpButton, attackButton);
        }

        // Camera bounds and target are set only when a Player-tagged object exists.
        CamerFollow cameraFollow = Camera.main.GetComponentInChildren<CamerFollow> ();

		if (player) 
		{
			cameraFollow.SetBounds (LevelLoader.Instance.grid.bounds);
			cameraFollow.SetTarget (player.transform);
		}

        if (deathTrigger) {
			// The trigger is 1 unit tall and 100 units wider than the level, centred on it at its
			// bottom edge; a level 40 wide gets a 140 by 1 strip reaching 50 units past each side.
			deathTrigger.size = new Vector2 (LevelLoader.Instance.levelBounds.size.x + 100f, 1f);
			Vector3 pos = LevelLoader.Instance.levelBounds.center;
			pos.y = LevelLoader.Instance.levelBounds.min.y;
			deathTrigger.transform.position = pos;
		}

		
		// Counting by tag after loading means only correctly tagged objects count; enemiesLeft
		// starts at the full enemy count.
		totalCoins = GameObject.FindGameObjectsWithTag("Coin").Length;
        totalKeys = GameObject.FindGameObjectsWithTag("Key").Length;
        int targetsCount = GameObject.FindGameObjectsWithTag("Finish").Length;
        totalEnemies = GameObject.FindGameObjectsWithTag("Enemy").Length;
        enemiesLeft = totalEnemies;

        // Priority is keys, then exits, then enemies, then coins; keys with an exit need both,
        // keys alone finish on the last key.
        if (totalKeys > 0)
		{
			// Only this branch activates targetText.
			targetText.gameObject.SetActive (true);

            if (targetsCount > 0)
            {
                ShowMissionInfo(LocalizationManager.GetTranslation("MISSION1"));
                mission = GameMission.FindKeysAndExit;
            }else
            {
                ShowMissionInfo(LocalizationManager.GetTranslation("MISSION2"));
                mission = GameMission.FindKeys;
            }
		}else if (targetsCount > 0)
        {
            ShowMissionInfo(LocalizationManager.GetTranslation("MISSION3"));
            mission = GameMission.FindExit;
        }else if (totalEnemies > 0)
        {
            ShowMissionInfo(LocalizationManager.GetTranslation("MISSION4"));
            mission = GameMission.DestroyEnemies;
        }else if (totalCoins > 0)
        {
            ShowMissionInfo(LocalizationManager.GetTranslation("MISSION5"));
            mission = GameMission.FindTreasures;
        }

        ChangeTargetUI();

    }

    /// <summary>
    /// Rebuilt after each counter change; with 2 of 3 keys it reads the KEYS translation followed
    /// by :2/3, and FindExit or None clear it.
    /// </summary>
    void ChangeTargetUI()
    {
        switch (mission)
        {
            case GameMission.FindKeys:
                targetText.text = LocalizationManager.GetTranslation("KEYS") + ":" + keys + "/" + totalKeys;
                break;
            case GameMission.FindKeysAndExit:
                targetText.text = LocalizationManager.GetTranslation("KEYS") + ":" + keys + "/" + totalKeys;
                break;
            case GameMission.FindTreasures:
                targetText.text = LocalizationManager.GetTranslation("DIAMONDS") + ":" + coins + "/" + totalCoins;
                break;
            case GameMission.DestroyEnemies:
                targetText.text = LocalizationManager.GetTranslation("ENEMIES") + ":" + enemiesLeft + "/" + totalEnemies;
                break;
            case GameMission.FindExit:
                targetText.text = string.Empty;
                break;
            default:
                targetText.text = string.Empty;
                break;
        }
    }

    void ShowMissionInfo(string info)
    {
        // MissionText is found by name on each call; the text fades in over 0.25 s and fades out
        // after a 4 s delay.
        Text missionText = GameObject.Find("MissionText").GetComponent<Text>();
        missionText.text = info;
        LeanTween.textAlpha(missionText.GetComponent<RectTransform>(), 1f, 0.25f);
        LeanTween.textAlpha(missionText.GetComponent<RectTransform>(), 0f, 0.25f).setDelay(4f);
    }

    /// <summary>
    /// The door may be null, in which case only completion runs; for FindKeysAndExit the call does
    /// nothing until every key is held.
    /// </summary>
    public void CheckFinishAchieved(Animator door)
    {
        if (gameState == GameState.GameOver) return;

        if (mission == GameMission.FindExit )
        {
            //door opened. game finished
            if (door)
            {
                door.SetTrigger("open");
            }
            OnLevelComplete();
        }else if (mission == GameMission.FindKeysAndExit)
        {
            if (keys == totalKeys)
            {
                //door opened. game finished
                if (door)
                {
                    door.SetTrigger("open");
                }
                OnLevelComplete();
            }
        }

    }

	public void AddScore ()
	{
		// Coins are counted for every mission, but only FindTreasures completes on the last one.
		coins++;
		SoundController.Instance.PlaySound (SoundController.Instance.coinSound);
        ChangeTargetUI();
        if (mission == GameMission.FindTreasures && coins == totalCoins)
        {
            OnLevelComplete();
        }
    }

	public void AddKeys ()
	{
		keys++;
        ChangeTargetUI();
		SoundController.Instance.PlaySound (SoundController.Instance.keySound);
        if (mission == GameMission.FindKeys && keys == totalKeys)
        {
            OnLevelComplete();
        }
    }

    public void DecreaseEnemies()
    {
        // Decrements under any mission; only DestroyEnemies finishes when it reaches zero.
        enemiesLeft--;
        ChangeTargetUI();
        if (mission == GameMission.DestroyEnemies && enemiesLeft == 0)
        {
            OnLevelComplete();
        }
    }

	void Update ()
	{
	}

	/// <summary>
	/// Zero time scale also stalls scaled WaitForSeconds in GameOverDelay.
	/// </summary>
	public void SetPaused (bool paused)
	{
		if (paused) {
            pauseMenu.ShowImmediate ();
            Time.timeScale = 0f;
		} else {
            pauseMenu.HideImmediate ();
            Time.timeScale = 1f;
		}
	}

	public void RestartLevel ()
    {
        // The rating is saved first because reloading the scene destroys this component and its
        // levelRating.
        SubmitRating();
        Time.timeScale = 1f;
		SceneManager.LoadScene (SceneManager.GetActiveScene ().buildIndex);
	}

    public void ExitToLevelEditor()
    {
        // No rating is submitted on this path.
        Time.timeScale = 1f;
        SceneManager.LoadScene(levelEditorSceneName);
    }

    public void ExitToMenu ()
	{
        SubmitRating();
        Time.timeScale = 1f;
		SceneManager.LoadScene (menuSceneName);
	}

	public void OnLevelComplete ()
	{
        // StartCoroutine runs GameOverDelay up to its first yield at once, so gameState is already
        // GameOver on return and repeated end calls stop here.
        if (gameState == GameState.GameOver)
            return;

        StartCoroutine (GameOverDelay (1f, true));

        SoundController.Instance.PlaySound(SoundController.Instance.winSound);

    }

	public void OnLevelFailed ()
	{
        if (gameState == GameState.GameOver)
            return;

        StartCoroutine (GameOverDelay (1f, false));
	}

	IEnumerator GameOverDelay (float delay, bool winner)
	{
		gameState = GameState.GameOver;

		if (winner) {
            // On a win, enemies still alive are deactivated immediately so they stop acting during
            // the delay.
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            foreach (var enemy in enemies)
            {
                if (!enemy.GetComponent<Character>().IsDead)
                {
                    enemy.SetActive(false);
                }
            }

		}

        // WaitForSeconds uses scaled time, so a pause during this delay holds back the end menu.
        yield return new WaitForSeconds (delay);

        

		if (winner) {
            endText.text = LocalizationManager.GetTranslation("YOU_WIN");
            if (totalCoins > 0)
            {
                resultText.text = coins.ToString() + " / " + totalCoins.ToString() + " " + LocalizationManager.GetTranslation("COINS_COLLECTED");
            }else
            {
                resultText.gameObject.SetActive(false);
            }

            // Local levels hide rating and offer the editor button; otherwise the rating tab
            // appears unless IsMineLevel returns true, and a stored rating is shown again.
            if (PlayerPrefs.GetInt("local_game",1) == 1)
            {
                rateTab.SetActive(false);
                editorButtonEnd.SetActive(true);
            }else
            {
                if (DatabaseController.Instance.IsMineLevel())
                {
                    rateTab.SetActive(false);
                }
                else
                {
                    rateTab.SetActive(true);
                    RestoreRating();
                }
                editorButtonEnd.SetActive(false);
            }

		} else {
            endText.text = LocalizationManager.GetTranslation("YOU_LOOSE");
            if (PlayerPrefs.GetInt("local_game",1) == 1)
            {
                editorButtonEnd.SetActive(true);
            }else
            {
                editorButtonEnd.SetActive(false);
            }
            rateTab.SetActive(false);
            resultText.gameObject.SetActive(false);
        }

		gameOverMenu.Show ();

        // The ad check runs 0.25 s after the menu opens.
        yield return new WaitForSeconds(0.25f);

        if (GoogleMobileAd.IsInterstitialReady)
        {
            GoogleMobileAd.ShowInterstitialAd();
        }

    }

    /// <summary>
    /// Buttons up to the rating get rateSprites[1], the rest rateSprites[0]; rating 3 with five
    /// buttons fills indices 0 to 2. The value is only saved later by SubmitRating.
    /// </summary>
    public void RateLevel(int rating)
    {
        levelRating = rating;
        for (int i = 0; i < rateButtons.Length; i++)
        {
            if (i+1 <= rating)
            {
                rateButtons[i].image.sprite = rateSprites[1];
            }else
            {
                rateButtons[i].image.sprite = rateSprites[0];
            }
        }
    }
    
    void SubmitRating()
    {
        if (levelRating >= 1)
        {
            DatabaseController.Instance.SetScoreLevel(PlayerPrefs.GetInt("level_id", 0), levelRating);
        }
    }

    void RestoreRating()
    {
        // level_id defaults to 0 here and in SubmitRating; ratings of 0 or less leave the buttons
        // unchanged.
        int rating = DatabaseController.Instance.GetScoreLevel(PlayerPrefs.GetInt("level_id", 0));
        if (rating > 0)
        {
            RateLevel(rating);  
        }
    }

	/// <summary>
	/// Removing the handlers from these static events keeps a destroyed controller from being
	/// called after a scene reload.
	/// </summary>
	void OnDestroy ()
	{
		LevelLoader.OnLevelObjectsLoaded -= GameInit;
		GoogleMobileAd.OnInterstitialOpened -= OnInterstisialsOpen;
	}

}
