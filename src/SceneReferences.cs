/*
 * Acts as the scene-wide controller for a mosquito-swatting game, and other scripts reach it
 * through the static Instance. Awake loads Settings. Start sets up billing, ads and sprite
 * textures, clones the monkey, hides every menu and shows the title menu. PrepareAndStartStage
 * resets the HUD, clones the level and stage definitions, and starts the LevelPlayer coroutine,
 * which spawns waves into WaveContainer in either career or endless mode. Each frame, Update polls
 * CheckForWinLose; a result goes through DoWinLose, a Win/Lose overlay and WinLoseOverlayClosed,
 * back into a new stage or a menu. These steps share stageState, isStageRunning, the current
 * level/stage/wave indexes and PauseHelper.IsPaused, so the order in which they are set matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake assigns Instance, so other components can read Instance and Instance.Settings from their
/// own Start, which Unity runs after every Awake.
/// </summary>
public class SceneReferences : MonoBehaviour
{
    

	public const bool AMAZON_VERSION = false;


	/// <summary>
	/// Product id given to GoogleIAB.queryInventory in Start and restoreTransactions, and to
	/// GoogleIAB.purchaseProduct in tryPurchaseGame.
	/// </summary>
	public static string UNLOCK_IAB_STRING = "titan_unlock_all_levels"; // android
	public static string UNLOCK_AMAZON_IAB_STRING = "titan_unlock_all_levels"; // android
	public static string UNLOCK_IOS_IAB_STRING = "titan_unlock_all_levels"; // ios



	/// <summary>
	/// Chooses career or endless behaviour for the coroutine, music, background, tutorial and pause
	/// overlay; goBackToMenu sets it back to true when leaving endless mode.
	/// </summary>
	bool isCareer = true;
    public OTSprite[] Mosquitos;
	public OTSprite DisArmSplat;
    /// <summary>
    /// Set in the inspector to the monkey template; Start clones it and then points this field at
    /// the clone's OTAnimatingSprite.
    /// </summary>
    public OTSprite Monkey;
    public OTSprite SmallExplosion;
    public OTSprite MediumExplosion;
    public GameObject SceneGamePlay;
    public OTSprite Background;
    public HealthBar HealthBar;
    public FriendlyBar FriendlyBar;
    public Timer Timer;
    public Overlay Overlay;
    public PauseButton PauseButton;
    /// <summary>
    /// Indexed by currentLevelIndex; UpdateIndexesToNextStage keeps that index within 0–5, so at
    /// least six entries are expected, each with 15 stages.
    /// </summary>
    public LevelDefinition[] Levels;
	public LevelDefinition endlessLevel;
    public AudioReferences AudioReferences;
    public GameObject MosquitoContainer;
	public GameObject DisArmSplatContainer;
    public GameObject DefinitionContainer;
    public GameObject WaveContainer;

    public TextMesh Z_DebugMessage;
	public TitleMenu TitleMenu;
	public LevelMenu LevelMenu;
	public StageMenu StageMenu;
	public AboutMenu AboutMenu;
	public ByeMenu ByeMenu;

    /// <summary>
    /// Career position; DoWinLose advances these through UpdateIndexesToNextStage, and the pause
    /// and win/lose overlays pass them to analytics and back into PrepareAndStartStage.
    /// </summary>
    int currentLevelIndex = 0;
    int currentStageIndex = 0;
    int currentWaveIndex = 0;

    /// <summary>
    /// Shown until updatePrice stores the price the store reports.
    /// </summary>
    string defaultPrice = "$1.99";
    LevelDefinition currentLevel;
    StageDefinition currentStage;
    float time;

    /// <summary>
    /// Stopped after StopStage or DoWinLose and Running while a stage plays; Win and Lose exist
    /// only briefly inside DoWinLose so that UpdateStatistics can choose its counters; ReadyToStart
    /// makes Update restart the current stage.
    /// </summary>
    StageState stageState;

    IntRandomizedValue randomMosquito = new IntRandomizedValue(0, 5);
    IntRandomizedValue randomLevel = new IntRandomizedValue(0, 5);
    /// <summary>
    /// createWaveByIndex treats the value 6 from this range as the endless music track, and any
    /// other value as an index into AudioReferences.Levels.
    /// </summary>
    IntRandomizedValue randomLevelPlusOne = new IntRandomizedValue(0, 6);
    FloatRandomizedValue randomPosition = new FloatRandomizedValue(-300f, 300f);
    FloatRandomizedValue randomZeroToOne = new FloatRandomizedValue(0f, 1f);

    public static SceneReferences Instance { get; private set; }

    Monkey monkey;
    /// <summary>
    /// Serialises tryPause, which Update, the Escape key and OnApplicationPause can all reach.
    /// </summary>
    readonly object pauseLock = new object();

    /// <summary>
    /// True while CareerLevelPlayer still has waves left to spawn; CheckForWinLose treats an empty
    /// field as the end only once this is false, so a gap between waves does not end a stage.
    /// </summary>
    bool isStageRunning = false;
    /// <summary>
    /// Keeps PrepareAndStartStage from creating a second banner on restart; StopStage destroys the
    /// banner and clears the flag.
    /// </summary>
    bool isAdShowing = false;

	public Monkey getMonkey() {
		return monkey;
	}
    /// <summary>
    /// Instance is assigned before Settings loads, and loading, patching and version upgrade run in
    /// that order, before any Start reads Settings.
    /// </summary>
    void Awake()
    {
        Instance = this;
		Settings = Settings.Load ();
		Settings.PatchAfterLoad ();
		Settings.VersionUpgrade ();
    }
    public Settings Settings { get; set; }

	/// <summary>
	/// Estimated banner height in physical pixels (48 dp). For example, at 320 dpi the density is
	/// 2, giving 96 px. Static fields are initialised before instance fields, so density is ready
	/// here.
	/// </summary>
	float guessAdSize = 48f * density;

	// work around for dpi to density reporting in Unity 
	private static readonly float density = (Screen.dpi > 0 && Screen.dpi < 1000 ? Screen.dpi : 1.0f)/160f;

	/// <summary>
	/// Parallel to godzillaAnimObject and godzillaAnimCount: index i gives one animation's resource
	/// folder prefix, scene object name prefix and frame count, so all three arrays must keep the
	/// same length and order.
	/// </summary>
	private static string[] godzillaAnimFolder =  {
	"Godzilla_almostDead", "Godzilla_bored", "Godzilla_dead", "Godzilla_Happy", "Godzilla_Idle", "Godzilla_Idle_breathe", "Godzilla_scared", "Godzilla_swatting", "Godzilla_tired"
	};
	private static string[] godzillaAnimObject =  {
	"Godzilla AlmostDead #", "Godzilla Bored #", "Godzilla Dead #", "Godzilla Happy #", "Godzilla Idle #", "Godzilla IdleBreathe #", "Godzilla Scared #", "Godzilla Swatting #", "Godzilla Tired #"
	};
	private static int[] godzillaAnimCount = { 29, 16, 32, 24, 16, 24, 16, 17, 26 };



    // Use this for initialization
    void Start()
    {

		// Key handed to GoogleIAB.init, which must run before queryInventory.
		string base64EncodedPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

		GoogleIAB.init(base64EncodedPublicKey);

		string[] skus = new string[] 
		{ 
			UNLOCK_IAB_STRING 
		};
		// Asks the store about the unlock product at every launch.
		GoogleIAB.queryInventory( skus );

		setupGodzillaTextures ();

		// Ad setup runs once here; banners themselves are created per stage in
		// PrepareAndStartStage.
		AdMobAndroid.init( "YOUR_ADMOB_AD_UNIT_ID" );
		AdMobAndroid.setTestDevices( new string[] { "TEST_DEVICE_ID_1", "TEST_DEVICE_ID_2", "TEST_DEVICE_ID_2" } );

        // The monkey is cloned before StopStage below, because StopStage deactivates
        // monkey.gameObject.
        monkey = ((GameObject)GameObject.Instantiate(Monkey.gameObject)).GetComponent<Monkey>();
        monkey.transform.parent = SceneGamePlay.transform;
        monkey.name = "The Monkey";
        monkey.gameObject.active = true;
        Monkey = monkey.GetComponent<OTAnimatingSprite>();

        // Every menu is hidden and StopStage resets the gameplay HUD before the title menu
        // appears, so only the title is visible at launch.
        StageMenu.Hide();
        LevelMenu.Hide();
		AboutMenu.Hide();
		ByeMenu.Hide ();
        Overlay.gameObject.SetActiveRecursively(false);
        StopStage();

        TitleMenu.Show();

    }

    /// <summary>
    /// Reads the titan_downsample preference (default 1) and loads only every N-th frame texture,
    /// sharing it with the following N−1 sprite sheets. For example, with N = 2 and 29 frames,
    /// frames 1, 3, … 29 are loaded; frame 1's texture goes to objects #1 and #2, and frame 29's
    /// only to #29, because j stops at maxFrames.
    /// </summary>
    private void setupGodzillaTextures() {
		int godzillaDownsample = PlayerPrefs.GetInt ("titan_downsample", 1);
		for (int i = 0; i < godzillaAnimCount.Length; i++) {
			// Load each sprite into the 0'th GameObject in the titan group 
			int maxFrames = godzillaAnimCount[i];
			int myFrame = 1;
			while (myFrame <= maxFrames) {
				// Load the correct texture
				string texturePath = "Godzilla/" + godzillaAnimFolder[i] + myFrame.ToString ("D4");
				Texture useTex = (Texture)Resources.Load (texturePath);

				for (int j = 0; j < godzillaDownsample && myFrame + j <= maxFrames; j++) {
					// Set each texture that shares the texture file
					string objectName = godzillaAnimObject [i] + (myFrame + j);
					// Every frame object named here must exist in the scene and carry an
					// OTSpriteSheet, because the result of GameObject.Find is used directly.
					GameObject gotObj = GameObject.Find (objectName);
					OTSpriteSheet gotSheet = (OTSpriteSheet)gotObj.GetComponent (typeof(OTSpriteSheet));
					gotSheet.texture = useTex;
				}
				myFrame += godzillaDownsample;
			}
		}
    }

	/// <summary>
	/// Logs an estimate of texture memory for all loaded textures, grouped by bits per pixel.
	/// Formats not listed, and textures that are not Texture2D, are logged and counted as 32-bit.
	/// For example, a 1024×1024 4-bit texture counts 524288 bytes.
	/// </summary>
	private void debugPixelSize() {
		UnityEngine.Object[] loadedTextures = Resources.FindObjectsOfTypeAll(typeof(Texture));
		Debug.Log ("Number of Textures: " + loadedTextures.Length);
		long titanSize = 0;
		long osmoSize = 0;
		int count4 = 0, count8 = 0, count16 = 0, count32 = 0;
		int pixels4 = 0, pixels8 = 0, pixels16 = 0, pixels32 = 0;
		long mipmapSize = 0;
		for (int t = 0; t < loadedTextures.Length; t++ ) {
			Texture texture = (Texture)loadedTextures[t];
			bool mipMap = false;
			int bits = 32;
			if (loadedTextures[t] is Texture2D) {

				Texture2D tex2D = (Texture2D)loadedTextures[t];

				// Set the number of bits for each format
				if (tex2D.format == TextureFormat.ATC_RGB4 || tex2D.format == TextureFormat.PVRTC_RGBA4 ||tex2D.format == TextureFormat.PVRTC_RGB4 || tex2D.format == TextureFormat.DXT1) {
					bits = 4;
				} else if (tex2D.format == TextureFormat.ATC_RGBA8 || tex2D.format == TextureFormat.Alpha8 || tex2D.format == TextureFormat.DXT5) {
					bits = 8;
				} else if (tex2D.format == TextureFormat.ARGB4444 || tex2D.format == TextureFormat.RGBA4444) {
					bits = 16;
				} else if (tex2D.format == TextureFormat.ARGB32 || tex2D.format == TextureFormat.RGBA32) {
					// already 32 bits
				} else {
					Debug.Log ("Other format found: " + tex2D.format);
				}

				// Determine if having a mipmap
				mipMap = tex2D.mipmapCount > 1;

			} else {
				Debug.Log ("Non-texture 2D: " + loadedTextures[t]);
			}

			// Total number of pixels
			int totalPix = texture.width * texture.height;

			// Total number of bytes (note the / 8)
			int totalBytes = (totalPix * bits) / 8;


			// Titan uses Godzilla, Osmo uses everything else
			if (texture.name.StartsWith("Godzilla_")) {
				titanSize += totalBytes;
			} else {
				osmoSize += totalBytes;
			}

			if (mipMap) {
				mipmapSize += totalBytes;
			}

			if (bits == 4) {
				count4 ++;
				pixels4 += totalPix;
			} else if (bits == 8) {
				count8 ++;
				pixels8 += totalPix;
			} else if (bits == 16) {
				count16 ++;
				pixels16 += totalPix;
			} else if (bits == 32) {
				count32 ++;
				pixels32 += totalPix;
			}
		}

		long totalSize = titanSize + osmoSize;
		// Display the found results
		Debug.Log ("Textures  4-bit: " + count4 + "  pixels: " + pixels4);
		Debug.Log ("Textures  8-bit: " + count8 + "  pixels: " + pixels8);
		Debug.Log ("Textures 16-bit: " + count16 + "  pixels: " + pixels16);
		Debug.Log ("Textures 32-bit: " + count32 + "  pixels: " + pixels32);
		Debug.Log ("Total Size: " + toMegabytes(totalSize) + " Mb");
		Debug.Log ("Mipmap Size: " + toMegabytes(mipmapSize) + " Mb");
		Debug.Log ("Titan Size: " + toMegabytes(titanSize) + " Mb");
	}

    /// <summary>
    /// Divides by 1024 twice; for example, 1048576 bytes gives 1.0.
    /// </summary>
    private float toMegabytes(long bytes) {
        return bytes / 1024.0f / 1024.0f;
    }

    /// <summary>
    /// Restarts or starts a stage, for menus, restart, retry and next as well as Update's
    /// ReadyToStart. Previous definitions, insects and splats are destroyed before new ones are
    /// cloned, the coroutine is restarted, then the ad viewport, tutorial and deferred purchase
    /// errors are handled. Levels[levelIndex] must exist even in endless mode, because the monkey
    /// position is read from it.
    /// </summary>
    public void PrepareAndStartStage(int levelIndex, int stageIndex, bool isCareerMode = true)
    {
		// Cleared first so that Update runs again if a pause overlay was open.
		PauseHelper.IsPaused = false;

        currentLevelIndex = levelIndex;
        currentStageIndex = stageIndex;

        // Matching the current indexes means WinLoseOverlayClosed sees didProgress as true only
        // when DoWinLose later advances them.
        prevLevelIndex = levelIndex;
        prevStageIndex = stageIndex;

        monkey.gameObject.SetActiveRecursively(true);
        monkey.setPosition(Levels[currentLevelIndex].MonkeyPosition);

		// isCareer must be set before SetBackgroundImage, which picks a random background and
		// monkey position when it is false.
		isCareer = isCareerMode;
		SetBackgroundImage (currentLevelIndex);
		// The health bar is moved left by a tenth of its own width; the timer sits 50 units and
		// the friendly bar 150 units inside GamePlaySize.x, and the pause button 100 units inside
		// the negative edge.
		float healthBarOffset = -this.HealthBar.Background.size.x * 0.1f; 
		float timerOffset = MetricProvider.GamePlaySize.x-50;
		float friendlyBarOffset = MetricProvider.GamePlaySize.x -150;

        this.HealthBar.gameObject.SetActiveRecursively(true);
        this.HealthBar.transform.position = new Vector2(healthBarOffset, this.HealthBar.transform.position.y);
        this.HealthBar.Percent = 100;

		float pauseButtonOffset = -MetricProvider.GamePlaySize.x+100;
		PauseButton.gameObject.transform.position = new Vector3(pauseButtonOffset,PauseButton.gameObject.transform.position.y,PauseButton.gameObject.transform.position.z);
		PauseButton.gameObject.SetActiveRecursively(true);

        this.Timer.gameObject.SetActiveRecursively(true);
		this.Timer.transform.position = new Vector3(timerOffset,this.Timer.transform.position.y,this.Timer.transform.position.z);

		this.FriendlyBar.gameObject.SetActiveRecursively(true);
		this.FriendlyBar.transform.position = new Vector3(friendlyBarOffset,this.FriendlyBar.transform.position.y,this.FriendlyBar.transform.position.z);
        this.FriendlyBar.Value = 3;

        // Stopping by name works because LevelPlayer is always started with the string overload,
        // and it stops the old coroutine before the definitions it reads are destroyed.
        this.StopCoroutine("LevelPlayer");

        if (currentLevel != null)
        {
            Destroy(currentLevel.gameObject);
        }

		// Career clones Levels[currentLevelIndex]; endless clones endlessLevel, yet the clone's
		// name still uses currentLevelIndex.
		if (isCareerMode) {
			currentLevel = ((GameObject)GameObject.Instantiate (Levels [currentLevelIndex].gameObject)).GetComponent<LevelDefinition> ();
		} else {
			currentLevel = ((GameObject)GameObject.Instantiate (endlessLevel.gameObject)).GetComponent<LevelDefinition> ();
		}
        currentLevel.name = string.Format("Level #{0}", currentLevelIndex);
        currentLevel.transform.parent = DefinitionContainer.transform;

        if (currentStage != null)
        {
            Destroy(currentStage.gameObject);
        }
        // currentStageIndex must be valid for the cloned level's Stages array, including
        // endlessLevel in endless mode.
        currentStage = ((GameObject)GameObject.Instantiate(currentLevel.Stages[currentStageIndex].StageDefinition.gameObject)).GetComponent<StageDefinition>();
        currentStage.name = string.Format("Stage #{0}", currentStageIndex);
        currentStage.transform.parent = DefinitionContainer.transform;

        // The copying overloads collect the components before destroying them, so the action never
        // runs while a container's children are being walked.
        ForEachInsect<InsectBase>((m) => { Destroy(m.gameObject); }, true);
		ForEachInContainer<DisArmSplat>(DisArmSplatContainer, (m) => { Destroy(m.gameObject); }, true);

		if (isCareer) {
			AudioManager.PlayMusic (AudioReferences.Levels [currentLevelIndex], true);
		} else {
			AudioManager.PlayMusic (AudioReferences.Endless, true);
		}


        StartCoroutine("LevelPlayer");

        // The camera viewport is raised by the banner's share of the screen height. For example,
        // 96 px on a 1280 px screen gives 0.075, so the scene starts at y = 0.075 and the
        // backgrounds are scaled to 0.925. OnAdShown later corrects this with the real height.
        if (shouldShowAd()) {

			float oneScale = guessAdSize / Screen.height;
			Camera.main.rect = new Rect (0, oneScale, 1, 1);

			setImageBackgroundSize (1f - oneScale);

			if (!isAdShowing) {
				AdMobAndroid.createBanner (AdMobAndroidAd.smartBanner, AdMobAdPlacement.BottomCenter);
			}
			// Removing before adding keeps exactly one subscription from this instance, however
			// many times stages restart.
			AdMobAndroidManager.receivedAdEvent -= OnAdShown;
			AdMobAndroidManager.receivedAdEvent += OnAdShown;
			isAdShowing = true;
		}

		// Tutorials appear only in career mode; -1 means no tutorial, which is treated as already
		// seen. An unseen tutorial pauses the stage and is marked as seen at once; otherwise a
		// purchase failure or cancellation deferred earlier is shown now, while the monkey is
		// active.
		int tutorialIndex = isCareer ? getTutorialIndexForLevel (levelIndex, stageIndex) : -1;
		bool tutorialSeen = tutorialIndex != -1 ? Settings.hasSeenMosquito [tutorialIndex] : true;
		if (!tutorialSeen) {
			PauseStage ();
			Overlay.Show (PauseStageClosed, OverlayType.Tutorial, null, tutorialIndex, -1, -1);
			Settings.hasSeenMosquito [tutorialIndex] = true;
		} else if (Instance.Settings.ShowFailedErrorLater) {
			Instance.unlockFailed();
		} else if (Instance.Settings.ShowCancelErrorLater) {
			Instance.unlockCancelled();
		}
    }

	/// <summary>
	/// No ads on career level 0; endless mode and other levels show them if ads are enabled and the
	/// game is not unlocked. For example, career level 0 gives false, and endless with ads enabled
	/// gives true.
	/// </summary>
	private bool shouldShowAd() {
		bool test = !isCareer || currentLevelIndex != 0;
		bool ads = Settings.AdsEnabled && !Settings.UnlockAllLevels;

		return test && ads;
	}

	// advertisement became active
	private void OnAdShown() {
		// Recomputes the viewport from the reported banner height; a value below 0.01 falls back
		// to the 48 dp estimate, the same as guessAdSize.
		float viewHeight = AdMobAndroid.getAdViewHeight ();
		if (viewHeight < 0.01) { // not reported sometimes, default to guess
			viewHeight = 48f * density; // advertisement is ~48 dp, height is based on physical pixels
		}
		float oneScale = viewHeight / Screen.height;
		Camera.main.rect = new Rect(0,oneScale,1,1);
		setImageBackgroundSize (1f - oneScale);
	}

	// workaround amazon bugs / unity hooks
	public void OnApplicationPause(bool pause) {
		// Unity calls this when the app goes to the background; only pausing is handled, and
		// tryPause ignores it unless a stage is running.
		if (pause) {
			tryPause();
		}
	}

	// set it to what it currently was
	public void SetBackgroundImage() {
		// Reapplies the last shown background; before any has been shown it uses the highest
		// unlocked level from GameStatsCombined, or 0 when there are no stats.
		int lastLevel = Settings.GameStatsCombined != null ? Settings.GameStatsCombined.UnlockLevelIndex : 0;
		SetBackgroundImage (oldIndex != -1 ? oldIndex : lastLevel);
	}

	/// <summary>
	/// In endless mode the index argument is replaced by a random level, and the monkey moves to
	/// that level's position. The texture loads only when the index differs from oldIndex; if
	/// Resources.Load throws, the current image stays. The previous texture is then unloaded and
	/// unused assets are released, which keeps only one level background in memory.
	/// </summary>
	public void SetBackgroundImage(int index) {
		if (!isCareer) {
			index = randomLevel.Random ();
			monkey.setPosition (Levels [index].MonkeyPosition);
		}

		if (oldIndex != index) {
			Texture oldTexture = Background.image;
			
			Texture newTexture = Background.image;

			try {
				newTexture = (Texture) Resources.Load(Levels[index].BackgroundName, typeof(Texture));
			} catch (Exception) {

			}

			Background.image = newTexture;

			// Sizing follows shouldShowAd with the estimated banner height, because the real
			// height is only known once OnAdShown runs.
			if (shouldShowAd()) {
				setImageBackgroundSize(1f - guessAdSize / Screen.height);
			} else {
				setImageBackgroundSize(1f);
			}

			if (oldTexture != null) {
				Resources.UnloadAsset (oldTexture);
				oldTexture = null;
				newTexture = null;
				Resources.UnloadUnusedAssets ();
			}

			oldIndex = index;
		}
	}

	/// <summary>
	/// Size of the source background art, passed to MetricProvider to fit the screen.
	/// </summary>
	readonly Vector2 backgroundSize = new Vector2 (2840, 1600);
	/// <summary>
	/// Scale 1 means the full-screen clip size; any other scale fits the art into that fraction of
	/// the height. The title and gameplay backgrounds always share the result.
	/// </summary>
	private void setImageBackgroundSize(float scale) {
		Vector2 size = backgroundSize;

		TitleMenu.Background.size = scale == 1.0f ? MetricProvider.GetBackgroundClipSize (size) :  MetricProvider.GetBackgroundClipSizeScaled (size, scale);
		Background.size = TitleMenu.Background.size;
	}

	/// <summary>
	/// -1 means no background has been loaded yet, so the first SetBackgroundImage call always
	/// loads one.
	/// </summary>
	int oldIndex = -1;
    // Update is called once per frame
    void Update()
    {

		// Auto-splat runs before the pause check, so it also fires while paused: every 100th
		// frame, every mosquito is slapped and the counter restarts.
		if (Settings.AutoSplat) {
			if (++autoSplatCounter % 100 == 0) {
				autoSplatCounter = 0;
				SplatAllMosquitos ();
			}
		}

        // While paused, gameplay time, the Escape key and win/lose checks are all skipped.
        if (PauseHelper.IsPaused)
        {
            return;
        }
        gamePlayTime += Time.deltaTime;
        // Unity reports the Android back button as Escape, so back opens the pause overlay.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            tryPause();

        }
        // The debug text is rebuilt each frame, but its renderer is switched off.
        string msg = string.Format("L:{0} S: {1} W:{2}/{6} D?:{4} S:{5} H:{3:000.000}", currentLevelIndex, currentStageIndex, currentWaveIndex, monkey.Health, monkey.IsDead, stageState, totalWaveCount);
        Z_DebugMessage.text = msg;
        Z_DebugMessage.renderer.enabled = false;

        if (stageState == StageState.Win || stageState == StageState.Lose)
        {
            return;
        }

        // Any code that sets ReadyToStart gets the current stage restarted on the next frame.
        if (stageState == StageState.ReadyToStart)
        {
            PrepareAndStartStage(currentLevelIndex, currentStageIndex, isCareer);
            return;
        }

        // DoWinLose sets stageState to Stopped, so a stage's result is handled only once.
        if (stageState == StageState.Running)
        {
            UpdateTimer();

            bool? winLose = CheckForWinLose();
            if (winLose != null)
            {
                DoWinLose(winLose.Value);
            }
        }
    }

	/// <summary>
	/// Opens the pause overlay only when a stage is running and not already paused, so repeated
	/// back presses or app pauses do not stack overlays. Endless mode passes 7 as the level index
	/// for the overlay.
	/// </summary>
	public void tryPause() {
		lock (pauseLock) {

			if (stageState == StageState.Running) {
				if (!PauseHelper.IsPaused) {
					PauseStage();
					Overlay.Show(PauseStageClosed, OverlayType.Pause, null, 0, isCareer ? currentLevelIndex : 7, currentStageIndex);
				}
			}
		}
	}

	int autoSplatCounter = 0;
	/// <summary>
	/// Uses the copying overload of ForEachInsect so Slap runs on a snapshot of the mosquitoes.
	/// </summary>
	private void SplatAllMosquitos() {	
		ForEachInsect<MosquitoBase>(m => {
			m.Slap();
		}, true);
	}

	/// <summary>
	/// context carries the index of the pause overlay button. 0 (menu) and 1 (restart) first report
	/// the waves left to analytics; 2 (resume) and 3 (how to play) both resume; any other value
	/// does nothing.
	/// </summary>
	private void PauseStageClosed(object context) {
		int whichButton = (int) context;
		if (whichButton == 0) { // menu
			Analytics.Instance.TrackNoWinNoLossRemainingCount(currentLevelIndex, currentStageIndex, totalWaveCount-currentWaveIndex);
			goBackToMenu();
		} else if (whichButton == 1) { // restart
			Analytics.Instance.TrackNoWinNoLossRemainingCount(currentLevelIndex, currentStageIndex, totalWaveCount-currentWaveIndex);
			PrepareAndStartStage(currentLevelIndex, currentStageIndex, isCareer);
		} else if (whichButton == 2) { // resume
			ResumeStage();
		} else if (whichButton == 3) { // how to play 
			ResumeStage();
		}
	}

    /// <summary>
    /// Only timed stages count down; Friendlies and Survival leave time untouched.
    /// </summary>
    void UpdateTimer()
    {
        if (currentStage.GameType != GameType.Timed)
        {
            return;
        }
        time -= Time.deltaTime;
        this.Timer.Value = time;
    }

    /// <summary>
    /// Returns null while play continues, or true for win and false for loss. Each branch is
    /// guarded by GameType, so at most one decides. An empty field ends a stage only after the
    /// spawner has finished.
    /// </summary>
    bool? CheckForWinLose()
    {
        bool? win = null;

        bool noRemainingMosquitos = !isStageRunning && GetActiveMosquitoCount() == 0;

        if (currentStage.GameType == GameType.Timed)
        {
			// A timed stage ends on time-out, death or a cleared field, and is won whenever the
			// monkey is alive; running out the clock alive counts as a win.
			if ((time <= 0) || monkey.IsDead || noRemainingMosquitos) {
				win = !monkey.IsDead;
			}
        }

		if (currentStage.GameType == GameType.Friendlies)
		{
			// In kids mode an empty friendly bar neither ends nor loses the stage; otherwise it
			// ends the stage as a loss.
			if (monkey.IsDead || ((this.FriendlyBar.Value == 0) && !Settings.isKidsMode) || noRemainingMosquitos)
			{
				win = !monkey.IsDead && (this.FriendlyBar.Value != 0 || Settings.isKidsMode);
			}

			// play through once more, yay opportunity
			if (Settings.ForceWin) {
				if (win != true && win != null) {
					if (lastLoseLevel == currentLevelIndex && lastLoseStage == currentStageIndex) {
						win = true;
					}
					lastLoseLevel = currentLevelIndex;
					lastLoseStage = currentStageIndex;
				}
			}
		}

        if (currentStage.GameType == GameType.Survival)
        {
            if (monkey.IsDead || noRemainingMosquitos)
            {
                win = !monkey.IsDead;
            }
        }

        return win;
    }

	/// <summary>
	/// -1 ensures the first loss never matches a previous one.
	/// </summary>
	int lastLoseLevel = -1;
	int lastLoseStage = -1;

    /// <summary>
    /// Stars are computed while the monkey and bars still show the final state. stageState is set
    /// to Win or Lose before UpdateStatistics, which relies on it, and then to Stopped so Update
    /// stops checking.
    /// </summary>
    void DoWinLose(bool win)
    {
        starStatistics = GetStars();

        stageState = win ? StageState.Win : StageState.Lose;
        UpdateStatistics();

		bool canIncreaseStages = false;
        if (win){
			canIncreaseStages = UpdateIndexesToNextStage();
        }

        stageState = StageState.Stopped;
        this.Overlay.gameObject.SetActive(true);

		// After a win the indexes already point at the next stage, so the overlay shows one back.
		// For example, winning level 2 stage 14 moves to level 3 stage 0, and -1 becomes stage 14
		// of level 2. At the final cap, UpdateIndexesToNextStage returned false and the current
		// indexes are shown unchanged.
		int showStageIndex = win && canIncreaseStages ? currentStageIndex - 1 : currentStageIndex;
		int showLevelIndex = currentLevelIndex;
		if (showStageIndex < 0) {
			showStageIndex += 15;
			showLevelIndex --;
			if (showLevelIndex < 0) {
				showLevelIndex = 0;
			}
		}
		this.Overlay.Show(WinLoseOverlayClosed, win ? OverlayType.Win : OverlayType.Lose, starStatistics, 0, showLevelIndex, showStageIndex);


        this.ForEachInsect<MosquitoBase>(m => m.InActivate());
    }

    /// <summary>
    /// In Friendlies stages the monkey's stars are capped by the friendly bar value; the result is
    /// never below 1. For example, 3 stars with a bar of 1 gives 1, and a bar of 0 still gives 1.
    /// </summary>
    private int GetStars()
    {
        int stars = this.monkey.GetStars();
        // friendly bars also add to the equation
        if (currentStage.GameType == GameType.Friendlies)
        {
            // for each monkey left add one
            int monkeyCount = this.FriendlyBar.Value;
            stars = Math.Min(monkeyCount, stars);
        }

        return Math.Max(stars,1);
    }

	int prevLevelIndex = -1;
	int prevStageIndex = -1;

    // returns true if stage level are increased
    bool UpdateIndexesToNextStage()
    {
		// Saves the indexes before advancing so retry and WinLoseOverlayClosed can tell where the
		// player was. There are 15 stages per level and 6 levels. For example, level 5 stage 14
		// would become level 6 stage 0, which is pinned back to 5/14, and false is returned.
		prevLevelIndex = currentLevelIndex;
		prevStageIndex = currentStageIndex;

        currentStageIndex++;
        if (currentStageIndex >= 15)
        {
            currentLevelIndex++;
            currentStageIndex = 0;
        }

        if (currentLevelIndex >= 6)
        {
            currentLevelIndex = 5;
            currentStageIndex = 14;
            return false;
        }
		return true;

    }

	float activeMosquitoCountLastChecked = 0.0f;
	int activeMosquitoCount = -1;
    /// <summary>
    /// Counts every MosquitoBase found by ForEachInsect whose State is not Splat and stores the
    /// count; within 0.1 s of activeMosquitoCountLastChecked the stored value is returned instead.
    /// </summary>
    public int GetActiveMosquitoCount()
    {
		if (Time.time - activeMosquitoCountLastChecked < 0.1) {
			return activeMosquitoCount;
		}
        int result = 0;
        this.ForEachInsect<MosquitoBase>((m) =>
        {
            if (m.State != InsectState.Splat)
            {
                result++;
            }
        });
		activeMosquitoCount = result;
        return result;
    }

    public void ForEachInsect<T>(Action<T> toDo, bool withCopy) where T : Component
    {
        List<T> toAdd = new List<T>();
        ForEachInsect<T>(m => toAdd.Add(m));

        foreach (T add in toAdd)
        {
            toDo(add);
        }
    }

    /// <summary>
    /// Visits the direct children of MosquitoContainer, then the direct children of each
    /// WaveDefinition under WaveContainer; deeper objects and objects without a T component are
    /// skipped.
    /// </summary>
    public void ForEachInsect<T>(Action<T> toDo) where T : Component
    {
        foreach (Transform child in MosquitoContainer.transform)
        {
            var asMosquito = child.GetComponent<T>();
            if (asMosquito == null)
            {
                continue;
            }
            toDo(asMosquito);
        }

        foreach (Transform child in WaveContainer.transform)
        {
            WaveDefinition wave = child.GetComponent<WaveDefinition>();
            if (wave == null)
            {
                continue;
            }

            foreach (Transform waveChild in wave.transform)
            {
                var asMosquito = waveChild.GetComponent<T>();
                if (asMosquito == null)
                {
                    continue;
                }

                toDo(asMosquito);
            }
        }
    }

    /// <summary>
    /// Same snapshot-then-act pattern as the copying ForEachInsect, applied to one container's
    /// direct children.
    /// </summary>
    public void ForEachInContainer<T>(GameObject container, Action<T> toDo, bool withCopy) where T : Component
    {
        List<T> toAdd = new List<T>();
        ForEachInContainer<T>(container, m => toAdd.Add(m));

        foreach (T add in toAdd)
        {
            toDo(add);
        }
    }

    public void ForEachInContainer<T>(GameObject container, Action<T> toDo) where T : Component
    {
        foreach (Transform child in container.transform)
        {
            var asMosquito = child.GetComponent<T>();
            if (asMosquito == null)
            {
                continue;
            }
            toDo(asMosquito);
        }

    }

    /// <summary>
    /// A single named coroutine lets PrepareAndStartStage and StopStage start and stop either mode
    /// by the same name. isCareer is read once, when the coroutine begins, and the inner enumerator
    /// is stepped by hand so its yields pass through.
    /// </summary>
    private IEnumerator LevelPlayer()
    {
        if (isCareer)
        {
            IEnumerator iter = CareerLevelPlayer();
            while (iter.MoveNext())
            {
                yield return iter.Current;
            }
        }
        else
        {
            IEnumerator iter = EndlessLevelPlayer();
            while (iter.MoveNext())
            {
                yield return iter.Current;
            }
        }
    }

    /// <summary>
    /// Endless mode resets stats and the HUD, shows the timer as a splat score starting at 0, then
    /// once per second spawns the next indexed wave whenever no mosquito is active. It loops until
    /// stageState leaves Running.
    /// </summary>
    private IEnumerator EndlessLevelPlayer()
    {
        InitStatistics();

        PauseHelper.IsPaused = false;
        monkey.Reset();
        this.FriendlyBar.Value = 3;
		this.Timer.SetActive (true);
		this.Timer.Value = 0;
		this.FriendlyBar.SetActive (false);

        this.stageState = StageState.Running;
        isStageRunning = true;

        int stageRepeatCount = currentStage.GlobalRepeatCount == 0 ? 1 : currentStage.GlobalRepeatCount;

        gamePlayTime = 0.0f;
        bool done = false;

        int i = 0;

        do
        {
            if (GetActiveMosquitoCount() == 0) {
				createWaveByIndex (i++);
            }
            yield return new WaitForSeconds(1.0f);
            done = stageState != StageState.Running;
        }
        while (!done);
    }

    /// <summary>
    /// Sets up the HUD for the stage's GameType, then spawns waves from currentStage.Waves,
    /// repeating each wave and the whole list as configured. Between waves it either waits for the
    /// field to clear or waits a random interval. It exits early once the stage stops, and clears
    /// isStageRunning when the last wave is out.
    /// </summary>
    private IEnumerator CareerLevelPlayer()
    {
        InitStatistics();

        PauseHelper.IsPaused = false;
        monkey.Reset();
        this.FriendlyBar.Value = 3;

        StageInLevel stageInLevel = currentLevel.Stages[currentStageIndex];

        // TYPE TIMED
        if (currentStage.GameType == GameType.Timed)
        {
            time = currentStage.TimeToStayLive;
			// A multiplier above about zero scales the stage time and truncates it to whole
			// seconds. For example, 60 × 1.25 gives 75, and 45 × 1.1 = 49.5 gives 49.
			if (stageInLevel.SurvivalTimeMultiplier > 0.00001f) {	// float ~ 0
				time = (int) (time * stageInLevel.SurvivalTimeMultiplier);
			}
            this.Timer.Value = time;
			this.Timer.SetActive (true);
            this.FriendlyBar.SetActive(false);
        }
        // TYPE FRIENDLY
        if (currentStage.GameType == GameType.Friendlies)
        {
            time = -1;
            this.Timer.SetActive(false);
            this.FriendlyBar.SetActive(true);
        }
        // TYPE SURVIVAL
        if (currentStage.GameType == GameType.Survival)
        {
            this.Timer.SetActive(false);
            this.FriendlyBar.SetActive(false);
        }

        this.stageState = StageState.Running;
        isStageRunning = true;

        // A global repeat count of 0 means one pass; a per-level override replaces it only when
        // above 1. For example, global 2 with override 3 gives 3, and override 1 keeps 2.
        int stageRepeatCount = currentStage.GlobalRepeatCount == 0 ? 1 : currentStage.GlobalRepeatCount;

        if (stageInLevel.RepeatCountOverride > 1)
        {
            stageRepeatCount = stageInLevel.RepeatCountOverride;
        }

        // The total is used for the analytics figure "waves remaining" (total minus
        // currentWaveIndex).
        totalWaveCount = GetTotalWaveCount(stageRepeatCount);

        gamePlayTime = 0.0f;
        // Starts at -1 so the first spawned wave becomes index 0.
        currentWaveIndex = -1;

        for (int stageRepeatIndex = 0; stageRepeatIndex < stageRepeatCount; stageRepeatIndex++)
        {
            if (!isStageRunning)
            {
                yield break;
            }
            foreach (WaveInStage waveInStage in currentStage.Waves)
            {
                if (!isStageRunning)
                {
                    yield break;
                }

                int waveRepeatCount = waveInStage.RepeatCount == 0 ? 1 : waveInStage.RepeatCount;
                for (int waveRepeatIndex = 0; waveRepeatIndex < waveRepeatCount; waveRepeatIndex++)
                {
                    // A state other than Running, from DoWinLose or StopStage, also clears
                    // isStageRunning so the outer loops exit.
                    if (stageState != StageState.Running)
                    {
                        isStageRunning = false;
                        yield break;
                    }
                    // An entry without a Wave spawns nothing but still goes through the wait
                    // below, so it acts as a pause between waves.
                    if (waveInStage.Wave != null)
                    {
                        currentWaveIndex++;

                        WaveDefinition wave = ((GameObject)GameObject.Instantiate(waveInStage.Wave.gameObject)).GetComponent<WaveDefinition>();
                        wave.transform.parent = WaveContainer.transform;
                        // Wave-level type overrides are applied first and level-specific ones
                        // after, followed by the wave, stage-global and level mosquito overrides
                        // in that order.
                        wave.OverrideMosquitoTypes(waveInStage.MosquitoTypeOverrides);
                        wave.OverrideMosquitoTypes(stageInLevel.MosquitoTypeOverrides);


                        if (!waveInStage.RandomMosquitoCountOverride.IsEmpty())
                        {
                            wave.RandomMosquitoCount = waveInStage.RandomMosquitoCountOverride;
                        }

                        wave.AddMosquitoOverride(waveInStage.MosquitoOverride);
                        wave.AddMosquitoOverride(currentStage.GlobalOverride);
                        wave.AddMosquitoOverride(stageInLevel.MosquitoOverride);
                        wave.AddExitTimeMultiplier(stageInLevel.MosquitoOverride.ExitTimeMultiplier);

                        wave.WaveInStage = waveInStage;
                        wave.StageInLevel = stageInLevel;
                    }
                    // In this mode the spawner waits half a second for the wave to appear, then
                    // polls every 0.1 s until no mosquito is active and the game is not paused.
                    if (waveInStage.NextWaveOnlyIfAllAreSplat)
                    {
                        // Wait enough for all words to pop up
                        yield return new WaitForSeconds(0.5f);
                        // while theres an insect running around and if its not paused
                        while (GetActiveMosquitoCount() != 0 || PauseHelper.IsPaused)
                        {
                            yield return new WaitForSeconds(0.1f);
                        }
                    }
                    else
                    {
                        // Every repeat except the last uses NextWaveInterval, and a single repeat
                        // uses it too. For example, with RepeatCount 3, repeats 0 and 1 use
                        // NextWaveInterval and repeat 2 uses NextWaveIntervalAfterLast.
                        bool useNextWaveInterval = waveRepeatIndex < waveRepeatCount - 1 || waveRepeatCount == 1;
                        float waitSeconds = useNextWaveInterval ? waveInStage.NextWaveInterval.Random() : waveInStage.NextWaveIntervalAfterLast.Random();

                        bool instantStart = waveInStage.NextWaveInstantlyIfAllAreSplat;
                        // A level setting other than DoNotOverride replaces the wave's own
                        // instant-start flag with True or False.
                        if (stageInLevel.NextWaveInstantlyIfAllAreSplat != NextWaveInstantlyIfAllAreSplatEnum.DoNotOverride) {
                            instantStart = stageInLevel.NextWaveInstantlyIfAllAreSplat == NextWaveInstantlyIfAllAreSplatEnum.True;
                        }

						// Kids mode lengthens each wait by half; for example, 4 s becomes 6 s.
						if (Settings.isKidsMode) {
							waitSeconds *= 1.5f;
						}

                        var pw = new PausableWaitForSeconds(waitSeconds);

                        YieldInstruction yi = null;
                        int counter = 0;
                        // Yields the pausable wait until it returns null. With instant start, the
                        // loop exits early once the field is clear and at least three yields have
                        // passed, so a freshly spawned wave is not skipped.
                        do
                        {
                            if (instantStart)
                            {
                                if (GetActiveMosquitoCount() == 0)
                                {
                                    if (counter >= 3)
                                    {
                                        break;
                                    }
                                }
                            }
                            yi = pw.GetYieldInstruction();
                            yield return yi;
                            counter++;
                        }
                        while (yi != null);
                    }
                }
            }
        }

        // Clearing this lets CheckForWinLose end the stage once the last mosquitoes are splatted.
        isStageRunning = false;
    }

    /// <summary>
    /// Builds endless wave idx from the cloned definitions. Difficulty grows by one every ten
    /// waves: idx 0–9 gives 3, 10–19 gives 4, 25 gives 5. idx taken modulo the stage count picks
    /// the StageInLevel overrides, and idx taken modulo the wave count picks the template, whose
    /// mosquito list is replaced by a generated one.
    /// </summary>
    WaveDefinition createWaveByIndex(int idx)
    {
		int difficulty = idx / 10 + 3;

		// define what current level and stage is based on idx
        int levelIdx = idx % currentLevel.Stages.Length;
		int stageIdx = idx % currentStage.Waves.Count;

		// change the background and level music
		if ((idx+1) % 20 == 0) {
			SetBackgroundImage (0);
			int nextLevel = randomLevelPlusOne.Random ();
			if (nextLevel == 6) {
				AudioManager.PlayMusic (AudioReferences.Endless, true);
			} else {
				AudioManager.PlayMusic (AudioReferences.Levels [nextLevel], true);
			}
		}

		StageInLevel stageInLevel = currentLevel.Stages[levelIdx];
		WaveInStage waveInStage = currentStage.Waves[stageIdx];

		WaveDefinition wave = ((GameObject)GameObject.Instantiate(waveInStage.Wave.gameObject)).GetComponent<WaveDefinition>();
		wave.Mosquitos = createMosquitosOfDifficulty (difficulty);

		wave.transform.parent = WaveContainer.transform;
		if (!waveInStage.RandomMosquitoCountOverride.IsEmpty())
		{
			wave.RandomMosquitoCount = waveInStage.RandomMosquitoCountOverride;
		}
		wave.AddMosquitoOverride(waveInStage.MosquitoOverride);
		wave.AddMosquitoOverride(currentStage.GlobalOverride);
		wave.AddMosquitoOverride(stageInLevel.MosquitoOverride);
		wave.WaveInStage = waveInStage;
		wave.StageInLevel = stageInLevel;

		return wave;
    }

    /// <summary>
    /// Spends a difficulty budget on random mosquito types, charging 1 for Exploder and Basic, 2
    /// for Armored, 3 for Speedy and Drunk, and 5 for Pregnant. The last pick may overshoot below
    /// zero, and at most 25 mosquitoes are made. For example, a budget of 3 could be Armored then
    /// Basic; a first pick of Pregnant ends at -2 with one mosquito.
    /// </summary>
    MosquitoInWave[] createMosquitosOfDifficulty(int difficulty)
    {
        List<MosquitoInWave> mosquitos = new List<MosquitoInWave>();
        // Just In Case Theres An Error - Beware
        int breaker = 0;
        int breakerLimit = 25;
        while (difficulty > 0 && breaker < breakerLimit)
        {
            MosquitoInWave mosquito = new MosquitoInWave();
            mosquito.MosquitoOverride = new MosquitoOverride();
            mosquito.Position = randomPosition.RandomVector2WithRandomSigns();
            mosquito.DuplicateMosquitos = false;

            // For each mosquito there is a one-in-two check: when it fails, a roll of 0 (Exploder)
            // is re-rolled, so Exploders appear only when specials are allowed.
            bool specialsAllowed = randomZeroToOne.Random() <= 0.5f;
            int rand = 0;
            do
            {
                rand = randomMosquito.Random();
            }
            while (!specialsAllowed && rand == 0);
            switch (rand)
            {
                case 0:
                    mosquito.Type = MosquitoType.Exploder;
                    difficulty -= 1;
                    break;
                // The default case catches 1 and any other value, making a Basic mosquito.
                default:
                    mosquito.Type = MosquitoType.Basic;
                    difficulty -= 1;
                    break;
                case 2:
                    mosquito.Type = MosquitoType.Armored;
                    difficulty -= 2;
                    break;
                case 3:
                    mosquito.Type = MosquitoType.Speedy;
                    difficulty -= 3;
                    break;
                case 4:
                    mosquito.Type = MosquitoType.Drunk;
                    difficulty -= 3;
                    break;
				case 5:
					mosquito.Type = MosquitoType.Pregnant;
					difficulty -= 5;
					break;
            }
            breaker++;
            mosquitos.Add(mosquito);
        }
        return mosquitos.ToArray();
    }

    /// <summary>
    /// Sums every wave's repeat count, with 0 counted as 1, then multiplies by the stage repeats.
    /// For example, repeats 0, 2 and 3 give 1 + 2 + 3 = 6, and twice that is 12.
    /// </summary>
    int GetTotalWaveCount(int stageRepeatCount)
    {
        int total = 0;
        foreach (WaveInStage waveInStage in currentStage.Waves)
        {
            int waveRepeatCount = waveInStage.RepeatCount == 0 ? 1 : waveInStage.RepeatCount;
            total += waveRepeatCount;
        }
        return total * stageRepeatCount;
    }

    /// <summary>
    /// Stats record for the current level and stage inside Settings.GameStatsCombined, bound by
    /// InitStatistics.
    /// </summary>
    public Statistics Statistics { get; private set; }

    int splatStatistics;

    float timeStatistics;

	/// <summary>
	/// In endless mode the timer works as a score, going up by one per splat.
	/// </summary>
	public void IncrementSplat() {
		splatStatistics ++;
		if (!isCareer) {
			Timer.Value +=1;
		}
	}

    /// <summary>
    /// Initializes the stat variables fro each new level
    /// + Loads This Levels Stats
    /// </summary>
    public void InitStatistics()
    {
        // Zeroes the per-stage counters and notes the start time, then binds Statistics to this
        // level and stage's record. Endless mode also uses the current indexes here, so it writes
        // into that career record.
        splatStatistics = 0;
        starStatistics = 0;
        InputDispatcher.TouchCount = 0;
        timeStatistics = Time.time;
        Statistics = Settings.GameStatsCombined.LevelStatistics[currentLevelIndex].StageStatistics[currentStageIndex];
    }

    int starStatistics;
	int totalWaveCount;
	float gamePlayTime;

    /// <summary>
    /// Must run only while stageState is Win or Lose, as DoWinLose arranges; otherwise targetStats
    /// stays null. Only stars above the previous best are added, so Stars tracks the best result.
    /// For example, best 1 and now 3 adds 2 and sets MaxStars to 3; a later 2 adds 0.
    /// </summary>
    public void UpdateStatistics()
    {
        Counters targetStats = null;

        if (stageState == StageState.Win)
        {
            Analytics.Instance.TrackVictoryHealth(currentLevelIndex, currentStageIndex, monkey.Health);
            Analytics.Instance.TrackVictoryTime(currentLevelIndex, currentStageIndex, gamePlayTime);

            targetStats = Statistics.Win;

            // A win unlocks the next stage through the stats object.
            Settings.GameStatsCombined.UnlockNextStageIf(currentLevelIndex, currentStageIndex);
        }
        if (stageState == StageState.Lose)
        {
            Analytics.Instance.TrackDefeatRemainingCount(currentLevelIndex, currentStageIndex, totalWaveCount-currentWaveIndex);
            Analytics.Instance.TrackDefeatTime(currentLevelIndex, currentStageIndex, gamePlayTime);

            targetStats = Statistics.Lose;
        }


        targetStats.Count++;
        int newStars = Math.Max(starStatistics - targetStats.MaxStars, 0);
        targetStats.MaxStars = Mathf.Max(targetStats.MaxStars, starStatistics);
        targetStats.Stars += newStars;
        targetStats.Splat += splatStatistics;
        targetStats.Touch += InputDispatcher.TouchCount;
        targetStats.TimeSpent += Time.time - timeStatistics;

        Settings.UpdateStatistics();
    }

    /// <summary>
    /// Freezes tweens, the shared pause flag and all audio; ResumeStage undoes each of these.
    /// </summary>
    public void PauseStage()
    {
        iTween.Pause();
        PauseHelper.IsPaused = true;
        AudioManager.PauseAll();
    }

    public void ResumeStage()
    {
        iTween.Resume();
        // Clears each insect's own pause flag as well as the global one, then restarts the music
        // track for the current mode.
        ForEachInsect<InsectBase>((i) => { i.IsPaused = false; });
        PauseHelper.IsPaused = false;
        AudioManager.ResumeAll();

        if (isCareer) {
			AudioManager.PlayMusic (AudioReferences.Levels [currentLevelIndex], true);
		} else {
			AudioManager.PlayMusic (AudioReferences.Endless, true);
		}
    }

    /// <summary>
    /// Sets Stopped first so the coroutine loops and Update see the stage as over. It then removes
    /// the banner, hides the monkey and HUD, and destroys definitions, insects and splats. Unity's
    /// overloaded == makes destroyed objects compare equal to null, so later currentLevel and
    /// currentStage checks skip them.
    /// </summary>
    public void StopStage()
    {
        stageState = StageState.Stopped;
        StopCoroutine("LevelPlayer");

		if (isAdShowing) {
			AdMobAndroid.destroyBanner ();
			isAdShowing = false;
		}

        PauseHelper.IsPaused = false;

        monkey.gameObject.SetActiveRecursively(false);
        this.HealthBar.gameObject.SetActiveRecursively(false);
        this.Timer.gameObject.SetActiveRecursively(false);
        this.FriendlyBar.gameObject.SetActiveRecursively(false);
        this.PauseButton.gameObject.SetActiveRecursively(false);

        
        if (currentLevel != null)
        {
            Destroy(currentLevel.gameObject);
        }
        if (currentStage != null)
        {
            Destroy(currentStage.gameObject);
        }
        this.ForEachInsect<InsectBase>((m) => { Destroy(m.gameObject); }, true);
		ForEachInContainer<DisArmSplat>(DisArmSplatContainer, (m) => { Destroy(m.gameObject); }, true);

        StopCoroutine("LevelPlayer");
    }

    private void WinLoseOverlayClosed(object context)
    {
		// didProgress is true only when DoWinLose advanced the indexes. Finishing level 0 stage
		// 14, won or lost, counts as the final stage and shows the unlock prompt instead of the
		// chosen action when the game is still locked.
		bool didProgress = (prevStageIndex != currentStageIndex) || (prevLevelIndex != currentLevelIndex);
		bool isFinalStage = prevLevelIndex == 0 && prevStageIndex == 14;
		int result = (int) context;

        // if unlocked all levels, dont show unlock prompt
        if (isFinalStage && !Settings.UnlockAllLevels) {
            Overlay.Show(unlockOverlayClose, OverlayType.Unlock, null, 0, -1, -1);
        }
        // user died - you don't increment stage count to unlock the next stage but still want the user to progress in real win scenario
		else if (result == 2 && !didProgress)
        {
            goBackToMenu();
        }
        // main / quit
		else if (result == 0)
        {
            goBackToMenu();
        }
        // retry
		else if (result == 1)
        {
			// Retry uses the saved previous indexes, because after a win the current ones already
			// point at the next stage.
			PrepareAndStartStage (prevLevelIndex, prevStageIndex, isCareer);
        }
        // next
		else if (result == 2)
        {
            PrepareAndStartStage(currentLevelIndex, currentStageIndex, isCareer);
        }
    }

    /// <summary>
    /// The full camera viewport is restored because menus show no banner. Career goes to the stage
    /// menu for the current level; endless resets isCareer and returns to the title menu. StopStage
    /// runs after the menu is shown.
    /// </summary>
    private void goBackToMenu()
    {
        // Reset Camera For Ad
        Camera.main.rect = new Rect(0, 0, 1, 1);

        if (isCareer)
        {
            StageMenu.CurrentLevelIndex = currentLevelIndex;
            StageMenu.Show();
            StopStage();
        }
        else
        {
            isCareer = true;
            Instance.TitleMenu.Show();
            StopStage();
        }
    }

	private void unlockOverlayClose(object context) {

        // Button 7 starts a purchase and 9 restores purchases; any other or null context declines,
        // re-enables ads unless already unlocked, and restarts the stage if one was being played.
        if (context != null && (int)context == 7) {
            tryPurchaseGame();
        } else if (context != null && (int)context == 9) {
            restoreTransactions();
        }
        else
        {
            Instance.unlockAdVersion();
            // was in game - restart
            if (monkey.gameObject.active)
            {
                this.PrepareAndStartStage(currentLevelIndex, currentStageIndex, isCareer);
            }
        }
	}

	/// <summary>
	/// Restores by querying the store again for the unlock product.
	/// </summary>
	public void restoreTransactions() {
		string[] skus = new string[] { UNLOCK_IAB_STRING };
		GoogleIAB.queryInventory( skus );
	}

	public void tryPurchaseGame() {
		// Unlocks locally with UnlockPending set before asking the store; unlockCancelled and
		// unlockFailed reverse this.
		unlockGame (true);

		GoogleIAB.purchaseProduct (UNLOCK_IAB_STRING, String.Empty);
	}

	/// <summary>
	/// Turns ads off and unlocks all levels, refreshes the level buttons, and restarts an active
	/// stage so it runs under the new ad setting. Settings are saved last.
	/// </summary>
	public void unlockGame(bool unlockPending) {
		Settings.UnlockAllLevels = true;
		Settings.UnlockPending = unlockPending;
		Settings.AdsEnabled = false;

		// updates buttons on level scene
		LevelMenu.LevelButtons.Refresh();

		// was in game - restart
		if (monkey.gameObject.active) {
			this.PrepareAndStartStage(currentLevelIndex, currentStageIndex, isCareer);
		}

		if (LevelMenu.gameObject.active) {
			LevelMenu.updateShowPending ();
		}
		Settings.Save ();
	}

	public void unlockCancelled() {
		// Reverts the unlock and shows the unlock prompt only while playing or on the level menu;
		// elsewhere it only sets ShowCancelErrorLater, and PrepareAndStartStage shows the prompt
		// at the next stage start.
		bool shouldShowUnlockMessage = monkey.gameObject.active || LevelMenu.gameObject.active;

		// only show unlock cancelled window if in game or in specific menus
		if (shouldShowUnlockMessage) {
			Settings.UnlockAllLevels = false;
			Settings.UnlockPending = false;
			Settings.AdsEnabled = true;

			LevelMenu.LevelButtons.Refresh();

			// was in game - restart
			if (monkey.gameObject.active) {
				this.PauseStage ();
			}

			Overlay.Show(unlockOverlayClose, OverlayType.Unlock, null, 0, -1, -1);
			Settings.ShowCancelErrorLater = false;
		} else {
			Settings.ShowCancelErrorLater = true;
		}
		Settings.Save ();

		if (LevelMenu.gameObject.active) {
			LevelMenu.updateShowPending ();
		}
	}

	public void unlockFailed() {
		// Works like unlockCancelled, but also shows the error from the title and stage menus, and
		// defers through ShowFailedErrorLater otherwise.
		bool shouldShowFailedMessage = monkey.gameObject.active || LevelMenu.gameObject.active || TitleMenu.gameObject.active || StageMenu.gameObject.active;

		// only show failure window if in game or in specific menus
		if (shouldShowFailedMessage) {
			Settings.UnlockAllLevels = false;
			Settings.UnlockPending = false;
			Settings.AdsEnabled = true;

			// was in game - restart
			if (monkey.gameObject.active) {
				this.PauseStage ();
			}

			Overlay.unlockFailed ();
			Overlay.Show(unlockOverlayClose, OverlayType.Unlock, null, 0, -1, -1);
			Settings.ShowFailedErrorLater = false;
		} else {
			Settings.ShowFailedErrorLater = true;
		}
		Settings.Save ();

		refreshUnlockMenuElements ();
	}

	/// <summary>
	/// Level buttons are always refreshed; menu-specific unlock controls are updated only on menus
	/// that are currently active.
	/// </summary>
	public void refreshUnlockMenuElements() {
		LevelMenu.LevelButtons.Refresh();
		if (LevelMenu.gameObject.active) {
			LevelMenu.updateShowPending ();
			LevelMenu.refreshUnlockButton ();
		}
		if (StageMenu.gameObject.active) {
			StageMenu.refreshUnlockButton ();
		}
		if (TitleMenu.gameObject.active) {
			TitleMenu.refreshUnlockButton ();
		}		
	}

	/// <summary>
	/// Re-enables ads only when the game is not already unlocked, so declining the prompt never
	/// turns ads back on for a paying player.
	/// </summary>
	public void unlockAdVersion() {
		// unlock version already purchased - might have failed to do play card request - dont update status
		if (!Settings.UnlockAllLevels) {
			Settings.AdsEnabled = true;
			Settings.Save ();
		}
	}

	// price query from android market
	public void updatePrice(string price) {
		// Stores the price text the store reports; getPrice returns defaultPrice until this is
		// called.
		defaultPrice = price;
	}

	public string getPrice() {
		return defaultPrice;
	}

	/// <summary>
	/// Maps the career stages that introduce a mosquito type to their entry in
	/// Settings.hasSeenMosquito: level 0 stages 0, 3, 5, 7 and 11 give 0–4, and level 1 stages 0
	/// and 5 give 6 and 5. Every other stage returns -1, and the array needs at least seven
	/// entries.
	/// </summary>
	private int getTutorialIndexForLevel(int level, int stage) {
		if (level == 0 && stage == 0) {
			return 0;
		}
		if (level == 0 && stage == 3) {
			return 1;
		}
		if (level == 0 && stage == 5) {
			return 2;
		}
		if (level == 0 && stage == 7) {
			return 3;
		}
		if (level == 0 && stage == 11) {
			return 4;
		}
		if (level == 1 && stage == 0) {
			return 6;
		}
		if (level == 1 && stage == 5) {
			return 5;
		}
		return -1;
	}

}
