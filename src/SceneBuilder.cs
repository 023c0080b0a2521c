/*
 * Build assembles the game scene in code: it makes a root, attaches SceneReferences, billing and
 * audio components, then adds the camera bootstrap, light, Godzilla frames, gameplay containers,
 * HUD, templates, menus and overlay, and activates the root last. Every object comes from Child,
 * which parents it and places it locally; Sprite, Text and Button layer a sprite, a text mesh, or
 * a sprite with collider and context onto such an object. Each builder writes its result straight
 * into SceneReferences or a component field, so all of them must run before that final activation.
 * Local z sets depth.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates the scene that the engine would load, in its plainest working form and with the Unity API
/// only: built under an inactive root that holds SceneReferences, then activated, so SceneReferences
/// wakes first. Templates (insects, splats, monkey, waves, stages, levels) sit under an inactive
/// holder, as prefabs would. Art and sounds are blank placeholders.
/// </summary>
public static class SceneBuilder
{
	/// <summary>
	/// Parallel to godzillaAnimCount: entry i names an animation and the count gives how many
	/// numbered frame objects it gets, so both arrays must keep the same length and order.
	/// </summary>
	static readonly string[] godzillaAnimObject = {
		"Godzilla AlmostDead #", "Godzilla Bored #", "Godzilla Dead #", "Godzilla Happy #", "Godzilla Idle #", "Godzilla IdleBreathe #", "Godzilla Scared #", "Godzilla Swatting #", "Godzilla Tired #"
	};
	/// <summary>
	/// These nine counts add up to 200, the number of frame objects Build creates under Godzilla.
	/// </summary>
	static readonly int[] godzillaAnimCount = { 29, 16, 32, 24, 16, 24, 16, 17, 26 };

	/// <summary>
	/// One overlay tutorial page is built per entry, in this order, so an index given to
	/// Overlay.Show picks the sentence at that position; seven entries make pages 0 to 6.
	/// </summary>
	static readonly string[] tutorials = {
		"Tap the mosquitoes before they bite the monkey.",
		"A pregnant mosquito lets out babies when swatted.",
		"Drunk mosquitoes break out of formation at once.",
		"An exploder splats the insects around it.",
		"Speedy mosquitoes are hard to catch.",
		"Spare the butterflies and dragonflies: each one swatted costs a friend.",
		"Armored mosquitoes take two taps.",
	};

	public static SceneReferences Build ()
	{
		GameObject root = new GameObject ("Scene");
		// Components added while the root is inactive do not wake until root.SetActive(true) at
		// the end of Build, so every field assigned in between is already set when their Awake
		// runs.
		root.SetActive (false);
		SceneReferences scene = root.AddComponent<SceneReferences> ();
		root.AddComponent<BillingListener> ();

		AudioReferences audio = root.AddComponent<AudioReferences> ();
		// Six clips, one per level index; the stage menu later receives this same array as its
		// Musics, and scene.Levels is also built with six levels.
		audio.Levels = new AudioClip[6];
		for (int i = 0; i < audio.Levels.Length; i++) {
			audio.Levels [i] = Clip ("Level " + (i + 1) + " Music", 60f);
		}
		audio.Endless = Clip ("Endless Music", 60f);
		audio.Danger = Clip ("Danger Music", 30f);
		audio.DefaultFriendlyFlySound = Clip ("Friendly Buzz", 2f);
		audio.DefaultMosquitoFlySound = Clip ("Mosquito Buzz", 2f);
		audio.DefaultSlapSound = Clip ("Slap", 0.5f);
		audio.DefaultBackSound = Clip ("Back Click", 0.2f);
		scene.AudioReferences = audio;

		BuildBootStrap (root);

		// The light stands at z -200, behind the camera, and its TurnOffRuntime is given LightsOff
		// = true.
		GameObject light = Child (root.transform, "Light", 0, 0, -200);
		light.AddComponent<Light> ();
		light.AddComponent<TurnOffRuntime> ().LightsOff = true;

		// Holds one child per animation frame, each carrying only an OTSpriteSheet.
		GameObject godzilla = Child (root.transform, "Godzilla");
		for (int i = 0; i < godzillaAnimObject.Length; i++) {
			for (int frame = 1; frame <= godzillaAnimCount [i]; frame++) {
				// For i = 0 this makes "Godzilla AlmostDead #1" through "Godzilla AlmostDead #29";
				// frames are numbered from 1, not 0.
				Child (godzilla.transform, godzillaAnimObject [i] + frame).AddComponent<OTSpriteSheet> ();
			}
		}

		GameObject gamePlay = Child (root.transform, "GamePlay");
		scene.SceneGamePlay = gamePlay;
		// Local z orders the scene for the camera at z -100, larger z being farther: background
		// 100, monkey 50, insects -5, splats -4, HUD -10, menus -20, overlay -50.
		scene.Background = Sprite (gamePlay.transform, "Level Background", 0, 0, 100, 1600, 1000);
		scene.MosquitoContainer = Child (gamePlay.transform, "Mosquitos");
		scene.DisArmSplatContainer = Child (gamePlay.transform, "Splats");
		scene.WaveContainer = Child (gamePlay.transform, "Waves");
		scene.DefinitionContainer = Child (gamePlay.transform, "Definitions");

		BuildHud (scene, root.transform);

		GameObject templates = Child (root.transform, "Templates");
		// The inactive holder keeps every template's behaviours from running; the insect, splat
		// and monkey templates are also switched off one by one, so each stays inactive on its own
		// if taken out of the holder.
		templates.SetActive (false);
		BuildTemplates (scene, templates.transform, audio);

		scene.TitleMenu = BuildTitleMenu (root.transform);
		scene.LevelMenu = BuildLevelMenu (root.transform);
		scene.StageMenu = BuildStageMenu (root.transform, audio);
		scene.AboutMenu = BuildAboutMenu (root.transform);
		// The bye menu gets a title but no music and no extra controls.
		scene.ByeMenu = Menu<ByeMenu> (root.transform, "Bye Menu", "Goodbye!", null);
		scene.Overlay = BuildOverlay (root.transform);

		// Activation wakes the whole tree except what sits under the inactive Templates holder.
		root.SetActive (true);
		return scene;
	}

	static void BuildBootStrap (GameObject root)
	{
		GameObject bootStrapObject = Child (root.transform, "GamePlay BootStrap");
		GameObject cameraObject = Child (bootStrapObject.transform, "Main Camera", 0, 0, -100);
		Camera camera = cameraObject.AddComponent<Camera> ();
		// The size comes from MetricProvider, and the same camera object carries the
		// InputDispatcher.
		camera.orthographicSize = MetricProvider.CameraSize;
		cameraObject.AddComponent<InputDispatcher> ();
		BootStrap bootStrap = bootStrapObject.AddComponent<BootStrap> ();
		// The bootstrap gets the scene root itself as LevelRoot, not its own object.
		bootStrap.LevelRoot = root;
		bootStrap.Camera = camera;
	}

	static void BuildHud (SceneReferences scene, Transform root)
	{
		GameObject hud = Child (root, "HUD", 0, 0, -10);

		GameObject healthBarObject = Child (hud.transform, "Health Bar", 0, 450);
		HealthBar healthBar = healthBarObject.AddComponent<HealthBar> ();
		healthBar.Background = Sprite (healthBarObject.transform, "Health Background", 0, 0, 1, 220, 30);
		// The fill starts 200 wide, equal to HealthBar's FullWidth default, and the 220 by 30
		// background frames it by 10 on each side.
		healthBar.Fill = Sprite (healthBarObject.transform, "Health", 0, 0, 0, 200, 20);
		scene.HealthBar = healthBar;

		GameObject timerObject = Child (hud.transform, "Timer", 700, 450);
		timerObject.AddComponent<TextMesh> ();
		timerObject.AddComponent<MeshRenderer> ();
		scene.Timer = timerObject.AddComponent<Timer> ();

		GameObject friendlyBarObject = Child (hud.transform, "Friendly Bar", 600, 380);
		FriendlyBar friendlyBar = friendlyBarObject.AddComponent<FriendlyBar> ();
		// Three friends side by side: (i - 1) * 60 puts them at x -60, 0 and 60.
		friendlyBar.Friendlies = new InsectBase[3];
		for (int i = 0; i < friendlyBar.Friendlies.Length; i++) {
			GameObject friend = Child (friendlyBarObject.transform, "Friend " + (i + 1), (i - 1) * 60, 0);
			OTAnimatingSprite sprite = friend.AddComponent<OTAnimatingSprite> ();
			sprite.size = new Vector2 (50, 50);
			sprite.image = Image ("Butterfly");
			// Friendlies is typed InsectBase, so the ButterflyOnFriendlyBar components go in as
			// insects.
			friendlyBar.Friendlies [i] = friend.AddComponent<ButterflyOnFriendlyBar> ();
		}
		scene.FriendlyBar = friendlyBar;

		// The pause control is a plain button labelled "II" with no context, plus a PauseButton on
		// the same object; the PauseButton is what SceneReferences keeps.
		scene.PauseButton = Button<SimpleButtonBehaviour> (hud.transform, "Pause", "II", -700, 430, 0, null).gameObject.AddComponent<PauseButton> ();

		// Starts empty at the bottom of the HUD.
		scene.Z_DebugMessage = Text (hud.transform, "Debug Message", string.Empty, 0, -450);
	}

	static void BuildTemplates (SceneReferences scene, Transform templates, AudioReferences audio)
	{
		// One sting clip serves every mosquito template; the butterfly and dragonfly get null
		// instead.
		AudioClip attack = Clip ("Sting", 1f);
		// Entries are looked up by (int)MosquitoType, as the next lines do, so this order must
		// follow the enum's numbering from Basic to DragonFly.
		scene.Mosquitos = new OTSprite[] {
			Insect<BasicMosquito> (templates, MosquitoType.Basic, 80, attack).GetComponent<OTSprite> (),
			Insect<PregnantMosquito> (templates, MosquitoType.Pregnant, 110, attack).GetComponent<OTSprite> (),
			Insect<DrunkMosquito> (templates, MosquitoType.Drunk, 80, attack).GetComponent<OTSprite> (),
			Insect<ExploderMosquito> (templates, MosquitoType.Exploder, 90, attack).GetComponent<OTSprite> (),
			Insect<SpeedyMosquito> (templates, MosquitoType.Speedy, 70, attack).GetComponent<OTSprite> (),
			Insect<ArmoredMosquito> (templates, MosquitoType.Armored, 90, attack).GetComponent<OTSprite> (),
			Insect<BabyMosquito> (templates, MosquitoType.Baby, 50, attack).GetComponent<OTSprite> (),
			Insect<Butterfly> (templates, MosquitoType.ButterFly, 80, null).GetComponent<OTSprite> (),
			Insect<Dragonfly> (templates, MosquitoType.DragonFly, 90, null).GetComponent<OTSprite> (),
		};
		// Only the speedy template is given its own speed range, 200 to 700.
		scene.Mosquitos [(int)MosquitoType.Speedy].GetComponent<DefaultFlyBehaviourProvider> ().SpeedRange = new IntRandomizedValue (200, 700);
		ArmoredMosquito armored = scene.Mosquitos [(int)MosquitoType.Armored].GetComponent<ArmoredMosquito> ();
		armored.DisArmSound = Clip ("Clank", 0.5f);
		// The armored template ends up with two AudioSources, this one and the one Insect added.
		armored.gameObject.AddComponent<AudioSource> ();

		// Splat sizes: disarm 90, small explosion 60, medium 120; the disarm splat has no sound.
		scene.DisArmSplat = Splat (templates, "Disarm Splat", 90, null);
		scene.SmallExplosion = Splat (templates, "Small Explosion", 60, Clip ("Small Bang", 0.5f));
		scene.MediumExplosion = Splat (templates, "Medium Explosion", 120, Clip ("Big Bang", 0.8f));

		scene.Monkey = BuildMonkey (templates);

		WaveDefinition basicGrid = Wave (templates, "Wave Basic Grid", MosquitoType.Basic);
		// Only the grid and circle waves get a position provider, with 2 per side and 5 in the
		// ring; the other waves keep only the positions Wave gives them.
		GridPositionProvider grid = basicGrid.gameObject.AddComponent<GridPositionProvider> ();
		grid.CountOnOneSide = 2;
		basicGrid.PositionProvider = grid;
		WaveDefinition basicCircle = Wave (templates, "Wave Circle", MosquitoType.Basic, MosquitoType.Speedy);
		CirclePositionProvider circle = basicCircle.gameObject.AddComponent<CirclePositionProvider> ();
		circle.Count = 5;
		basicCircle.PositionProvider = circle;
		WaveDefinition pregnant = Wave (templates, "Wave Pregnant", MosquitoType.Pregnant, MosquitoType.Basic);
		WaveDefinition drunk = Wave (templates, "Wave Drunk", MosquitoType.Drunk, MosquitoType.Drunk, MosquitoType.Basic);
		WaveDefinition exploder = Wave (templates, "Wave Exploder", MosquitoType.Exploder, MosquitoType.Basic, MosquitoType.Basic, MosquitoType.Basic);
		WaveDefinition armoredWave = Wave (templates, "Wave Armored", MosquitoType.Armored, MosquitoType.Armored);
		WaveDefinition friendly = Wave (templates, "Wave Friendly", MosquitoType.ButterFly, MosquitoType.DragonFly, MosquitoType.ButterFly, MosquitoType.Basic, MosquitoType.Basic);
		WaveDefinition endless = Wave (templates, "Wave Endless", MosquitoType.Basic);

		// Stages hold references to the wave objects above; basicGrid alone sits in six stages, so
		// one wave's settings reach all of them.
		StageDefinition survival = Stage (templates, "Stage Basic", GameType.Survival, basicGrid, basicCircle);
		StageDefinition friendlies = Stage (templates, "Stage Friendlies", GameType.Friendlies, friendly, basicGrid);
		StageDefinition timedSpeedy = Stage (templates, "Stage Timed Speedy", GameType.Timed, basicCircle, basicCircle, basicGrid);
		StageDefinition pregnantStage = Stage (templates, "Stage Pregnant", GameType.Survival, pregnant, basicGrid);
		StageDefinition drunkStage = Stage (templates, "Stage Drunk", GameType.Survival, drunk, basicCircle);
		StageDefinition exploderStage = Stage (templates, "Stage Timed Exploder", GameType.Timed, exploder, basicGrid, exploder);
		StageDefinition armoredStage = Stage (templates, "Stage Armored", GameType.Survival, armoredWave, basicGrid);
		StageDefinition endlessStage = Stage (templates, "Stage Endless", GameType.Survival, endless);
		// Only the two timed stages get a TimeToStayLive value, 15 and 20.
		timedSpeedy.TimeToStayLive = 15;
		exploderStage.TimeToStayLive = 20;
		// Waves[0] here is the basicGrid entry; since the survival stage object is reused in
		// several level slots, the repeat count holds in every one of them.
		survival.Waves [0].RepeatCount = 2;

		// Exactly 15 entries, one per stage slot of level 0; fewer would throw in the loop below.
		StageDefinition[] firstLevel = {
			survival, friendlies, timedSpeedy, pregnantStage, survival, drunkStage, friendlies, exploderStage,
			survival, pregnantStage, drunkStage, timedSpeedy, friendlies, armoredStage, exploderStage
		};
		// Levels 1 to 5 take stage s from this ring of seven at (level + stage) % 7: level 2 stage
		// 0 gets index 2, the pregnant stage, and level 1 stage 6 wraps to index 0, the armored
		// stage.
		StageDefinition[] cycle = { armoredStage, survival, pregnantStage, drunkStage, timedSpeedy, friendlies, exploderStage };
		scene.Levels = new LevelDefinition[6];
		for (int level = 0; level < scene.Levels.Length; level++) {
			StageDefinition[] stages = new StageDefinition[15];
			for (int stage = 0; stage < stages.Length; stage++) {
				stages [stage] = level == 0 ? firstLevel [stage] : cycle [(level + stage) % cycle.Length];
			}
			// Level 1 replaces two slots the cycle would fill: stage 0 would be survival (index 1)
			// and stage 5 the timed exploder (index 6).
			if (level == 1) {
				stages [0] = armoredStage;
				stages [5] = friendlies;
			}
			scene.Levels [level] = Level (templates, "Level " + (level + 1), level, stages);
		}
		// Index 0 means the endless level gets no speed multiplier and no speedy swap, and it
		// holds the single endless stage.
		scene.endlessLevel = Level (templates, "Endless Level", 0, endlessStage);
	}

	static T Insect<T> (Transform templates, MosquitoType type, float size, AudioClip attackSound) where T : InsectBase
	{
		// The object is named after the type, such as "Speedy", and the sprite image uses the same
		// name.
		GameObject insect = Child (templates, type.ToString (), 0, 0, -5);
		insect.SetActive (false);
		OTAnimatingSprite sprite = insect.AddComponent<OTAnimatingSprite> ();
		sprite.size = new Vector2 (size, size);
		sprite.image = Image (type.ToString ());
		// The host's tap code reads this collider's size to find tappable points and raycasts
		// against it, so tapping an insect needs this collider.
		insect.AddComponent<BoxCollider> ();
		insect.AddComponent<AudioSource> ();
		insect.AddComponent<DefaultFlyBehaviourProvider> ();
		T behaviour = insect.AddComponent<T> ();
		behaviour.AttackSound = attackSound;
		// Every insect leaves after a time drawn from 12 to 20; only those whose behaviour derives
		// from MosquitoBase also get an attack affinity of 3 to 8.
		behaviour.ExitTime = new FloatRandomizedValue (12f, 20f);
		MosquitoBase mosquito = behaviour as MosquitoBase;
		if (mosquito != null) {
			mosquito.AttackAffinity = new FloatRandomizedValue (3f, 8f);
		}
		return behaviour;
	}

	static OTSprite Splat (Transform templates, string name, float size, AudioClip sound)
	{
		// Splats sit at z -4, just in front of the insects at -5, and their AudioSource clip may
		// be null.
		OTSprite sprite = Sprite (templates, name, 0, 0, -4, size, size);
		sprite.gameObject.SetActive (false);
		sprite.gameObject.AddComponent<AudioSource> ().clip = sound;
		sprite.gameObject.AddComponent<DisArmSplat> ();
		return sprite;
	}

	static OTSprite BuildMonkey (Transform templates)
	{
		GameObject monkeyObject = Child (templates, "Monkey", 0, 0, 50);
		monkeyObject.SetActive (false);
		OTAnimatingSprite sprite = monkeyObject.AddComponent<OTAnimatingSprite> ();
		// 526 by 800 at z 50, behind the insects; its one collider object is itself.
		sprite.size = new Vector2 (526, 800);
		sprite.image = Image ("Monkey");
		monkeyObject.AddComponent<BoxCollider> ();
		Monkey monkey = monkeyObject.AddComponent<Monkey> ();
		monkey.Colliders = new GameObject[] { monkeyObject };
		MonkeyState[] states = { MonkeyState.Happy, MonkeyState.Idle, MonkeyState.Tired, MonkeyState.AlmostDead, MonkeyState.Dead };
		// Paired with states by index: Happy 100, Idle 80, Tired 50, AlmostDead 25, Dead 0; both
		// arrays must have the same length.
		int[] limits = { 100, 80, 50, 25, 0 };
		monkey.MonkeyMoods = new Monkey.MonkeyMood[states.Length];
		for (int i = 0; i < states.Length; i++) {
			// Each mood gets two OTAnimation children named from its state, such as "Happy
			// Animation" and "Happy Second Animation", plus an image named "Monkey Happy".
			monkey.MonkeyMoods [i] = new Monkey.MonkeyMood {
				HealthLimit = limits [i],
				MonkeyState = states [i],
				PlayInterval = new FloatRandomizedValue (2f, 5f),
				animation = Animation (monkeyObject.transform, states [i] + " Animation"),
				animationSecondary = Animation (monkeyObject.transform, states [i] + " Second Animation"),
				imageForSize = Image ("Monkey " + states [i]),
			};
		}
		// The swat, bored and scared animations are separate children of the monkey, each paired
		// with an image of matching name.
		monkey.swatAnim = Animation (monkeyObject.transform, "Swat Animation");
		monkey.boredAnim = Animation (monkeyObject.transform, "Bored Animation");
		monkey.scaredAnim = Animation (monkeyObject.transform, "Scared Animation");
		monkey.imageForSwatSize = Image ("Monkey Swat");
		monkey.imageForBoredSize = Image ("Monkey Bored");
		monkey.imageForScaredSize = Image ("Monkey Scared");
		return sprite;
	}

	static OTAnimation Animation (Transform parent, string name)
	{
		return Child (parent, name).AddComponent<OTAnimation> ();
	}

	static WaveDefinition Wave (Transform templates, string name, params MosquitoType[] types)
	{
		GameObject waveObject = Child (templates, name);
		// Each wave object carries its own DefaultFlyBehaviourProvider beside the WaveDefinition.
		waveObject.AddComponent<DefaultFlyBehaviourProvider> ();
		WaveDefinition wave = waveObject.AddComponent<WaveDefinition> ();
		wave.Mosquitos = new MosquitoInWave[types.Length];
		for (int i = 0; i < types.Length; i++) {
			// Insects fill rows of three, 130 apart: column (i % 3 - 1) gives -1, 0, 1 and row i /
			// 3, so i = 4 lands at (0, 130).
			wave.Mosquitos [i] = new MosquitoInWave { Type = types [i], Position = new Vector2 ((i % 3 - 1) * 130, (i / 3) * 130) };
		}
		return wave;
	}

	static StageDefinition Stage (Transform templates, string name, GameType gameType, params WaveDefinition[] waves)
	{
		StageDefinition stage = Child (templates, name).AddComponent<StageDefinition> ();
		stage.GameType = gameType;
		// The description is the object name, such as "Stage Drunk", and each wave entry is
		// described by its wave's name.
		stage.Description = name;
		stage.Waves = new List<WaveInStage> ();
		foreach (WaveDefinition wave in waves) {
			// One entry per argument, so a wave passed twice, as basicCircle in the timed speedy
			// stage, runs as two entries; overrides start as an empty array, not null.
			stage.Waves.Add (new WaveInStage { Description = wave.name, Wave = wave, MosquitoTypeOverrides = new MosquitoTypeOverride[0] });
		}
		return stage;
	}

	/// <summary>
	/// Later levels speed their insects up and, from level 4 on, send speedy mosquitoes in place of
	/// basic ones.
	/// </summary>
	static LevelDefinition Level (Transform templates, string name, int levelIndex, params StageDefinition[] stages)
	{
		LevelDefinition level = Child (templates, name).AddComponent<LevelDefinition> ();
		// For "Level 3" this gives "Backgrounds/Level 3", the same string the stage menu stores
		// for index 2; the endless level gets "Backgrounds/Endless Level".
		level.BackgroundName = "Backgrounds/" + name;
		level.Stages = new StageInLevel[stages.Length];
		for (int i = 0; i < stages.Length; i++) {
			StageInLevel stageInLevel = new StageInLevel { StageDefinition = stages [i], Description = stages [i].name, MosquitoTypeOverrides = new MosquitoTypeOverride[0] };
			if (levelIndex > 0) {
				// Speed rises by a tenth per level index: index 1 gives 1.1, index 5 gives 1.5;
				// index 0 leaves MosquitoOverride at its default.
				stageInLevel.MosquitoOverride = new MosquitoOverride { Enabled = true, SpeedMultiplier = 1f + 0.1f * levelIndex };
			}
			// Index 3 and up is "Level 4" to "Level 6"; the one override turns Basic into Speedy
			// and replaces the empty array.
			if (levelIndex >= 3) {
				stageInLevel.MosquitoTypeOverrides = new MosquitoTypeOverride[] { new MosquitoTypeOverride { Overridable = MosquitoType.Basic, Override = MosquitoType.Speedy } };
			}
			level.Stages [i] = stageInLevel;
		}
		return level;
	}

	static TitleMenu BuildTitleMenu (Transform root)
	{
		TitleMenu menu = Menu<TitleMenu> (root, "Title Menu", "Swat the mosquitoes!", Clip ("Title Music", 60f));
		menu.MosquitoVolume = 0.1f;
		menu.MosquitoContainer = Child (menu.transform, "Demo Insects", 0, 0, 30);
		// Play buttons carry the PlayButtonAction values as int contexts: Kids 0, Adults 1,
		// Endless 2; only Adults is kept as PlayButton.
		Button<SimpleButtonBehaviour> (menu.transform, "Kids", "Kids", -250, 100, -1, (int)PlayButtonAction.START_KIDS);
		menu.PlayButton = Button<SimpleButtonBehaviour> (menu.transform, "Adults", "Adults", 0, 100, -1, (int)PlayButtonAction.START_ADULTS);
		Button<SimpleButtonBehaviour> (menu.transform, "Endless", "Endless", 250, 100, -1, (int)PlayButtonAction.SKIP);
		// About has no context; it gets an AboutButton component instead.
		Button<SimpleButtonBehaviour> (menu.transform, "About", "About", 0, -150, -1, null).gameObject.AddComponent<AboutButton> ();
		// The four shared controls are written straight into the menu's fields through out
		// parameters.
		MenuControls (menu.transform, out menu.MusicButton, out menu.SoundButton, out menu.rateButton, out menu.unlockButton);
		return menu;
	}

	static LevelMenu BuildLevelMenu (Transform root)
	{
		LevelMenu menu = Menu<LevelMenu> (root, "Level Menu", "Choose a level", Clip ("Menu Music", 60f));
		LevelButtons buttons = Child (menu.transform, "Level Buttons").AddComponent<LevelButtons> ();
		menu.LevelButtons = buttons;
		buttons.TextColor = Color.white;
		buttons.LockedTextColor = Color.gray;
		buttons.LevelButtonHolders = new LevelButtonHolder[6];
		for (int i = 0; i < buttons.LevelButtonHolders.Length; i++) {
			string name = "Level " + (i + 1);
			// Two rows of three: x is -300, 0 or 300, and y is 120 for levels 1 to 3 and -130 for
			// levels 4 to 6.
			GameObject slot = Child (buttons.transform, name + " Slot", (i % 3 - 1) * 300, i < 3 ? 120 : -130, -1);
			LevelButtonHolder holder = slot.AddComponent<LevelButtonHolder> ();
			buttons.LevelButtonHolders [i] = holder;
			// Context i is the level index 0 to 5; the null label leaves the button without label
			// text, and the level name is a separate text 30 above.
			holder.Button = Button<SimpleButtonBehaviour> (slot.transform, name, null, 0, 0, 0, i);
			holder.NameTextMesh = Text (slot.transform, name + " Name", name, 0, 30);
			holder.AchivementTextMesh = Text (slot.transform, name + " Stars", string.Empty, 30, -30);
			holder.AchivementStar = Sprite (slot.transform, name + " Star", -30, -30, -1, 30, 30).gameObject;
			holder.LockObject = Sprite (slot.transform, name + " Lock", 70, 40, -1, 40, 40).gameObject;
		}
		menu.backButton = Back (menu);
		// A pending-purchase line at the bottom, kept as pendingText.
		menu.pendingText = Text (menu.transform, "Purchase Pending", "Purchase pending", 0, -330).gameObject;
		MenuControls (menu.transform, out menu.MusicButton, out menu.SoundButton, out menu.rateButton, out menu.unlockButton);
		return menu;
	}

	static StageMenu BuildStageMenu (Transform root, AudioReferences audio)
	{
		StageMenu menu = Menu<StageMenu> (root, "Stage Menu", "Choose a stage", null);
		// Musics is the same array object as audio.Levels, not a copy.
		menu.Musics = audio.Levels;
		menu.BackgroundResourceNames = new string[6];
		StageButtons buttons = Child (menu.transform, "Stage Buttons").AddComponent<StageButtons> ();
		menu.StageButtons = buttons;
		buttons.ButtonBackgrounds = new Texture2D[6];
		buttons.TextColors = new Color[6];
		buttons.LockedTextColors = new Color[6];
		// Per-level styling: six background names, button images and colour pairs, indexed by
		// level.
		for (int level = 0; level < 6; level++) {
			menu.BackgroundResourceNames [level] = "Backgrounds/Level " + (level + 1);
			buttons.ButtonBackgrounds [level] = Image ("Stage Button " + (level + 1));
			buttons.TextColors [level] = Color.white;
			buttons.LockedTextColors [level] = Color.gray;
		}
		buttons.StageButtonHolders = new StageButtonHolder[15];
		for (int i = 0; i < buttons.StageButtonHolders.Length; i++) {
			string name = "Stage " + (i + 1);
			// Three rows of five: x = (i % 5 - 2) * 180 runs -360 to 360, y = 180 - (i / 5) * 170
			// gives 180, 10, -160; stage 8 (i = 7) sits at (0, 10).
			GameObject slot = Child (buttons.transform, name + " Slot", (i % 5 - 2) * 180, 180 - (i / 5) * 170, -1);
			StageButtonHolder holder = slot.AddComponent<StageButtonHolder> ();
			buttons.StageButtonHolders [i] = holder;
			// An empty label, unlike null, still creates a label TextMesh, only with no text;
			// context i is the stage index 0 to 14.
			holder.Button = Button<SimpleButtonBehaviour> (slot.transform, name, string.Empty, 0, 0, 0, i);
			holder.AchivementTextMesh = Text (slot.transform, name + " Note", string.Empty, 0, -60);
			GameObject starsObject = Child (slot.transform, name + " Stars", 0, -45, -1);
			holder.AchivementStars = starsObject.AddComponent<StarsOnOverlay> ();
			holder.AchivementStars.StarObjects = new GameObject[3];
			for (int star = 0; star < 3; star++) {
				// Three stars at x -30, 0 and 30, each 25 square.
				holder.AchivementStars.StarObjects [star] = Sprite (starsObject.transform, name + " Star " + (star + 1), (star - 1) * 30, 0, 0, 25, 25).gameObject;
			}
		}
		menu.backButton = Back (menu);
		MenuControls (menu.transform, out menu.MusicButton, out menu.SoundButton, out menu.rateButton, out menu.unlockButton);
		return menu;
	}

	static AboutMenu BuildAboutMenu (Transform root)
	{
		AboutMenu menu = Menu<AboutMenu> (root, "About Menu", "About", null);
		menu.topPortion = Text (menu.transform, "About Text", "Swat the mosquitoes before they drain the monkey.", 0, 250).gameObject;
		// The two link buttons are grouped under this one object, which the menu keeps as
		// androidApps.
		menu.androidApps = Child (menu.transform, "Apps", 0, 0, -1);
		Button<SimpleButtonBehaviour> (menu.androidApps.transform, "More Apps", "More apps", -250, 0, 0, null).gameObject.AddComponent<LinkButton> ().ApplicationName = "org.example.moreapps";
		Button<SimpleButtonBehaviour> (menu.androidApps.transform, "Website", "Website", 0, 0, 0, null).gameObject.AddComponent<URLButton> ().URL = "https://www.example.org/";
		// Reset storage has no context and carries a ResetStorageButton component.
		Button<SimpleButtonBehaviour> (menu.transform, "Reset Storage", "Reset storage", 250, -200, -1, null).gameObject.AddComponent<ResetStorageButton> ();
		menu.backButton = Back (menu);
		return menu;
	}

	static Overlay BuildOverlay (Transform root)
	{
		GameObject overlayObject = Child (root, "Overlay", 0, 0, -50);
		// The overlay at z -50 is nearest the camera, so while it is active a tap's raycast meets
		// this backdrop collider before anything in the game or menus; its own buttons, at smaller
		// z than the backdrop, still come first.
		Sprite (overlayObject.transform, "Overlay Backdrop", 0, 0, 1, 1600, 1000).gameObject.AddComponent<BoxCollider> ();
		Overlay overlay = overlayObject.AddComponent<Overlay> ();
		overlay.MessageText = Text (overlayObject.transform, "Overlay Message", string.Empty, 0, 280);
		overlay.LevelText = Text (overlayObject.transform, "Overlay Level", string.Empty, 0, 220);
		overlay.UnlockFailedText = Text (overlayObject.transform, "Purchase Failed", "The purchase failed.", 0, -150).gameObject;

		GameObject starsObject = Child (overlayObject.transform, "Overlay Stars", 0, 120, -1);
		overlay.Stars = starsObject.AddComponent<StarsOnOverlay> ();
		overlay.Stars.StarObjects = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			// Stars at x -90, 0 and 90, 120 above the overlay's centre.
			overlay.Stars.StarObjects [i] = Sprite (starsObject.transform, "Star " + (i + 1), (i - 1) * 90, 0, 0, 80, 80).gameObject;
		}

		overlay.TutorialPages = new GameObject[tutorials.Length];
		for (int i = 0; i < tutorials.Length; i++) {
			// All pages share one spot at (0, 80); Show turns on only the page whose index it is
			// given.
			overlay.TutorialPages [i] = Text (overlayObject.transform, "Tutorial Page " + (i + 1), tutorials [i], 0, 80).gameObject;
		}

		// Looked up by (int)OverlayType below, so the order must follow that enum. Contexts: Win
		// and Lose send 0, 1, 2; Pause 0 to 3; Tutorial 2; Unlock 7, 9 and 8; Mode 6 and 5.
		overlay.Parts = new OverlayTypeInfo[] {
			Part (overlayObject.transform, OverlayType.Win, "Stage cleared!", "Menu", 0, "Retry", 1, "Next", 2),
			Part (overlayObject.transform, OverlayType.Lose, "The monkey lost.", "Menu", 0, "Retry", 1, "Next", 2),
			Part (overlayObject.transform, OverlayType.Pause, "Paused", "Menu", 0, "Restart", 1, "Resume", 2, "How To Play", 3),
			Part (overlayObject.transform, OverlayType.Tutorial, "How to play", "Resume", 2),
			Part (overlayObject.transform, OverlayType.Unlock, "Unlock all levels", "Buy", (int)UnlockOverlayAction.FULL_VERSION, "Restore", (int)UnlockOverlayAction.RESTORE_TRANSACTIONS, "Play With Ads", 8),
			Part (overlayObject.transform, OverlayType.Mode, "Who is playing?", "Kids", 6, "Adults", 5),
		};
		// The text holds a backslash followed by n, not a line break; the NewLine component beside
		// it receives the TextMesh.
		GameObject offer = Text (overlay.Parts [(int)OverlayType.Unlock].transform, "Unlock Offer", "All six levels, no ads,\\nfor $1.99", 0, 60).gameObject;
		offer.AddComponent<NewLine> ().textMesh = offer.GetComponent<TextMesh> ();
		return overlay;
	}

	/// <summary>
	/// One overlay part: its type and message, and a button for each name and number pair; a press
	/// reaches the Overlay with the number as context.
	/// </summary>
	static OverlayTypeInfo Part (Transform overlay, OverlayType type, string message, params object[] buttons)
	{
		GameObject partObject = Child (overlay, type + " Part", 0, 0, -1);
		OverlayTypeInfo info = partObject.AddComponent<OverlayTypeInfo> ();
		info.OverlayType = type;
		info.Message = message;
		// Arguments alternate name and context, so count is the number of pairs; an odd trailing
		// item is dropped, and a name that is not a string throws at the cast.
		int count = buttons.Length / 2;
		for (int i = 0; i < count; i++) {
			string name = (string)buttons [i * 2];
			// Centres the row with buttons 230 apart: count 3 gives x -230, 0, 230; count 4 gives
			// -345, -115, 115, 345; count 1 gives 0.
			Button<SimpleButtonBehaviour> (partObject.transform, name, name, (i - (count - 1) / 2f) * 230, -250, 0, buttons [i * 2 + 1]);
		}
		return info;
	}

	static T Menu<T> (Transform root, string name, string title, AudioClip music) where T : MenuBase
	{
		// Menus sit at z -20; inside, the background is at +1 and most controls at -1, so controls
		// are in front of it.
		GameObject menuObject = Child (root, name, 0, 0, -20);
		OTSprite background = Sprite (menuObject.transform, name + " Background", 0, 0, 1, 1600, 1000);
		TextMesh message = Text (menuObject.transform, name + " Title", title, 0, 400);
		// The AudioSource is added before the menu component; music may be null, as for the stage,
		// about and bye menus.
		menuObject.AddComponent<AudioSource> ();
		T menu = menuObject.AddComponent<T> ();
		menu.Background = background;
		menu.MessageTextMesh = message;
		menu.Music = music;
		return menu;
	}

	static BackButton Back (MenuBase menu)
	{
		// Back sits bottom left at (-650, -400) with no context; MenuToBackground points at the
		// menu that owns it.
		SimpleButtonBehaviour button = Button<SimpleButtonBehaviour> (menu.transform, "Back", "Back", -650, -400, -1, null);
		BackButton back = button.gameObject.AddComponent<BackButton> ();
		back.MenuToBackground = menu;
		back.sprite = button.GetComponent<OTSprite> ();
		return back;
	}

	static void MenuControls (Transform menu, out ToggleButtonBehaviour music, out ToggleButtonBehaviour sound, out GameObject rate, out GameObject unlock)
	{
		// Music at (700, 400) and sound at (575, 400) top right, rate bottom right, unlock top
		// left.
		music = Button<ToggleButtonBehaviour> (menu, "Music", "Music", 700, 400, -1, null);
		music.gameObject.AddComponent<MusicButton> ();
		sound = Button<ToggleButtonBehaviour> (menu, "Sound", "Sound", 575, 400, -1, null);
		sound.gameObject.AddComponent<SoundButton> ();
		rate = Button<SimpleButtonBehaviour> (menu, "Rate", "Rate", 650, -400, -1, null).gameObject;
		rate.AddComponent<LinkButton> ().ApplicationName = "org.example.swatter";
		// Context 777 equals UNLOCKSTAGE in both PlayButtonAction and StageButtonAction.
		unlock = Button<SimpleButtonBehaviour> (menu, "Unlock", "Unlock", -650, 400, -1, 777).gameObject;
	}

	static T Button<T> (Transform parent, string name, string label, float x, float y, float z, object context) where T : SimpleButtonBehaviour
	{
		GameObject buttonObject = Child (parent, name, x, y, z);
		// Every button is a 200 by 80 sprite whose image takes the button's name, with a
		// BoxCollider for taps to hit; the context is stored as given.
		OTSprite sprite = buttonObject.AddComponent<OTSprite> ();
		sprite.size = new Vector2 (200, 80);
		sprite.image = Image (name);
		buttonObject.AddComponent<BoxCollider> ();
		T button = buttonObject.AddComponent<T> ();
		button.Context = context;
		// A null label leaves the button without a label object; any other string, empty included,
		// adds a centred TextMesh.
		if (label != null) {
			button.Label = Text (buttonObject.transform, name + " Label", label, 0, 0);
		}
		return button;
	}

	static OTSprite Sprite (Transform parent, string name, float x, float y, float z, float width, float height)
	{
		OTSprite sprite = Child (parent, name, x, y, z).AddComponent<OTSprite> ();
		sprite.size = new Vector2 (width, height);
		// The image name always equals the sprite's object name, as in Button.
		sprite.image = Image (name);
		return sprite;
	}

	static TextMesh Text (Transform parent, string name, string text, float x, float y)
	{
		// Text sits at local z -0.5, just in front of a sprite at its parent's origin; its
		// MeshRenderer is added before the TextMesh.
		GameObject textObject = Child (parent, name, x, y, -0.5f);
		textObject.AddComponent<MeshRenderer> ();
		TextMesh textMesh = textObject.AddComponent<TextMesh> ();
		textMesh.text = text;
		return textMesh;
	}

	/// <summary>
	/// A new object under parent at the given local position; its scale stays one in its parent.
	/// </summary>
	static GameObject Child (Transform parent, string name, float x = 0, float y = 0, float z = 0)
	{
		GameObject child = new GameObject (name);
		// Assigning parent keeps the world transform and rewrites the local values, so position
		// and scale are set after it to land exactly at (x, y, z) and one.
		child.transform.parent = parent;
		child.transform.localPosition = new Vector3 (x, y, z);
		child.transform.localScale = Vector3.one;
		return child;
	}

	static Texture2D Image (string name)
	{
		// A 1 by 1 texture whose only use is its name.
		Texture2D texture = new Texture2D (1, 1);
		texture.name = name;
		return texture;
	}

	static AudioClip Clip (string name, float seconds)
	{
		// Length in samples is seconds times 44100, truncated: 0.5 s gives 22050 and 60 s gives
		// 2646000; one channel at 44100 Hz, not 3D, not streamed.
		return AudioClip.Create (name, (int)(seconds * 44100), 1, 44100, false, false);
	}
}
