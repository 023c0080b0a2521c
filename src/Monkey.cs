/*
 * Drives the monkey that insects feed on. Health selects a mood from MonkeyMoods in order of
 * health limit, and each state has its own animation, image and scale, which PlayAnimation
 * applies. On each unpaused frame the state is re-derived from health and the current animation
 * replays on a random interval. Swat, bored or scared animations run on their own timers, with
 * idle as the fallback. Tapping the monkey's first collider cycles the state, and reaching Dead
 * turns attacking insects back to flying and feeding insects to full.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

public enum MonkeyState
{
	Unknown,
	Idle,
	Happy,
	Tired,
	Swat,
	AlmostDead,
	Bored,
	Dead,
	Scared
}

public static class MonkeyStateHelper
{
	public static MonkeyState Next(this MonkeyState @this)
	{
		// Dead and Scared, the last values, wrap round to Idle; every other state moves to the next
		// value of the enum.
		if (@this == MonkeyState.Dead || @this == MonkeyState.Scared)
			return MonkeyState.Idle;

		return @this + 1;
	}
}

public class Monkey : InputListener
{
	[Serializable]
	public class MonkeyMood
	{
		/// <summary>
		/// Upper health bound for this mood; UpdateStateByHealth takes the first mood in ascending
		/// limit order whose limit the health does not exceed.
		/// </summary>
		public int HealthLimit;
		public MonkeyState MonkeyState;
		public FloatRandomizedValue PlayInterval = new FloatRandomizedValue(0, 0);
		public OTAnimation animation;
		public OTAnimation animationSecondary;
		public Texture imageForSize;
	}

	/// <summary>
	/// PlayAnimation reads entries 0 to 4 by index for Happy, Idle, Tired, AlmostDead and Dead,
	/// apart from the sorted order used for health.
	/// </summary>
	public MonkeyMood[] MonkeyMoods;

	public int ScaredMosquitoCount = 10;
	public int SwatHealthValue = 50;
	public FloatRandomizedValue SwatFrequency = new FloatRandomizedValue(3, 10);
	public FloatRandomizedValue BoredFrequency = new FloatRandomizedValue(3, 10);

	public GameObject[] Colliders;
	public OTAnimation swatAnim;
	public OTAnimation boredAnim;
	public OTAnimation scaredAnim;
	public Texture imageForSwatSize;
	public Texture imageForBoredSize;
	public Texture imageForScaredSize;
	Vector3 initialSpriteTransform;
	Vector3 nextLocalScale;
	Vector3 nextLocalPosition;
	OTAnimatingSprite sprite;
	IntRandomizedValue r = new IntRandomizedValue(0, 4);
	/// <summary>
	/// When this rolls 0, PlayAnimation uses the primary animation for Happy and Idle; any other
	/// roll picks the secondary one.
	/// </summary>
	IntRandomizedValue booleanRandom = new IntRandomizedValue(0, 1);

	MonkeyState state = MonkeyState.Unknown;
	float health = 0.0f;
	/// <summary>
	/// Counts explosion requests; only the first and every hundredth one after it spawn an
	/// explosion.
	/// </summary>
	int explosionThrottle = 0;

	Vector3 rayDirection = new Vector3(0, 0, 1);
	Vector3 rayPosition = new Vector3(0, 0, 0);
	/// <summary>
	/// Bounds of the sprite's rectangle as it was at Start; GetRandomMonkeyHit draws points from
	/// them.
	/// </summary>
	FloatRandomizedValue hitRandomizedValueY;
	FloatRandomizedValue hitRandomizedValueX;

	IEnumerable<MonkeyMood> moods;
	FloatRandomizedValue playInterval;

	// Use this for initialization
	void Awake()
	{
		sprite = gameObject.GetComponent<OTAnimatingSprite>();
		// OrderBy is lazy, so the sort runs again each time UpdateStateByHealth enumerates it.
		moods = MonkeyMoods.OrderBy(mm => mm.HealthLimit);
	}
	
	void Start()
	{
		// Setting Health runs UpdateStateByHealth, which sets playInterval; the roll two lines
		// down relies on that.
		Health = 100;

		lastPlayed = 0.0f;
		nextPlay = playInterval.Random();

		lastBored = 0.0f;
		nextBored = BoredFrequency.Random();

		lastSwat = 0.0f;
		nextSwat = SwatFrequency.Random();

		Sprite.onAnimationFinish = OnAnimationFinish;
		Sprite.onAnimationFrame = OnAnimationFrame;

		// The span runs from half a width left of the position to half a width right; a width of
		// 400 at x 0 gives -200 to 200.
		hitRandomizedValueX = new FloatRandomizedValue(Sprite.size.x / -2 + Sprite.position.x, Sprite.size.x / 2 + Sprite.position.x);
		hitRandomizedValueY = new FloatRandomizedValue(Sprite.size.y / -2 + Sprite.position.y, Sprite.size.y / 2 + Sprite.position.y);
	}

	// Update is called once per frame
	void Update()
	{
		if (PauseHelper.IsPaused)
			return;	

		UpdateStateByHealth();
		
		CheckForDefaultPlay();
		
		CheckForNonDefaultPlay();
	}

	float lastPlayed = 0.0f;
	float nextPlay = 0.0f;
	float lastBored = 0.0f;
	float nextBored = 0.0f;
	int globalContext = 0;

	bool isWaitingForEnd = false;

	/// <summary>
	/// The timers advance even while an animation plays, so a due check fires as soon as the sprite
	/// is free. A swat needs health under SwatHealthValue and at least one bite. Otherwise a due
	/// bored check becomes Scared when more than ScaredMosquitoCount mosquitoes are active. If
	/// nothing is due, the idle animation plays without changing the state.
	/// </summary>
	void CheckForNonDefaultPlay()
	{	
		lastBored += Time.deltaTime;
		lastSwat += Time.deltaTime;
		if (State == MonkeyState.Dead)
			return;

		if (sprite.isPlaying || sprite.isPlayingPartly)
			return;	
	
		if (Health < SwatHealthValue && bites > 0 && lastSwat > nextSwat)
		{
			lastSwat = 0.0f;
			nextSwat = SwatFrequency.Random();
			State = MonkeyState.Swat;
		}
		else if (lastBored > nextBored)
		{
			int count = SceneReferences.Instance.GetActiveMosquitoCount();
			if (count > ScaredMosquitoCount)
			{
				State = MonkeyState.Scared;
			}
			else 
			{
				State = MonkeyState.Bored;
			}
						
			lastBored = 0.0f;
			nextBored = BoredFrequency.Random();
		}
		else
		{
			PlayAnimation(MonkeyState.Idle);
		}
	}

	int bites = 0;
	float lastSwat = 0.0f;
	float nextSwat = 0.0f;

	/// <summary>
	/// A bite resets the bored timer and makes swatting possible.
	/// </summary>
	public void Bite()
	{
		lastBored = 0;
		bites++;
	}

	/// <summary>
	/// While Dead, the interval timer is held at zero. In any other state, the current state's
	/// animation replays once the rolled interval passes and the sprite is not playing.
	/// </summary>
	void CheckForDefaultPlay()
	{
		lastPlayed += Time.deltaTime;
		if (State == MonkeyState.Dead)
		{
			lastPlayed = 0.0f;
			return;
		}

		if (sprite.isPlaying || sprite.isPlayingPartly)
			return;	

		if (lastPlayed > nextPlay)
		{				
			lastPlayed = 0.0f;
			nextPlay = playInterval.Random();				
			PlayAnimation(State);
		}
	}

	OTAnimatingSprite Sprite
	{
		get
		{
			return sprite;
		}
	}
	
	public virtual MonkeyState State
	{
		get
		{
			return state;
		}
		set
		{
			// A change is dropped while an animation plays, unless the state being left is Dead.
			// The first change away from Unknown always plays; after that, Happy, Tired and
			// AlmostDead only switch the state and wait for CheckForDefaultPlay to show them.
			if (state == value)
				return;

			bool isPlaying = sprite.isPlaying || sprite.isPlayingPartly;
			if (isPlaying && !ShouldAlwaysPlayAnimation(state))
			{
				return;
			}

			if (value == MonkeyState.AlmostDead)
			{			
				AudioManager.PlayMusic(SceneReferences.Instance.AudioReferences.Danger, true);
			}
			
			bool doPlay = state == MonkeyState.Unknown;
			state = value;
			if (!IgnoreFirstAnimation(state) || doPlay)
			{
				PlayAnimation(state);
			}

			if (State == MonkeyState.Dead)
			{
				StopAllAttacksAndFeeds();
			}
		}
	}

	public float Health
	{
		get
		{
			return this.health;
		}
		set
		{
			// Updates the health bar and the state right away, so damage from a feeding mosquito
			// can change the mood within the same frame.
			health = value;
			SceneReferences.Instance.HealthBar.Percent = value;
			UpdateStateByHealth();
		}
	}

	public bool IsDead
	{
		get
		{
			return State == MonkeyState.Dead;
		}
	}

	public void ShowAttackExplosion(MosquitoBase mosquito)
	{	
		// Calls 0, 100 and 200 spawn explosions, while calls 1 to 99 only count. A DrunkMosquito
		// gets the medium explosion and every other mosquito the small one.
		if (explosionThrottle % 100 == 0)
		{
			bool bigExplosion = mosquito is DrunkMosquito;
			DisArmSplat explosion = bigExplosion ? ((GameObject)GameObject.Instantiate(SceneReferences.Instance.MediumExplosion.gameObject)).GetComponent<DisArmSplat>() :
			 	 ((GameObject)GameObject.Instantiate(SceneReferences.Instance.SmallExplosion.gameObject)).GetComponent<DisArmSplat>();			

			explosion.init();			
			explosion.setDoRotation(false);
			// The region spans -0.2 to 0.2 of the play width and -0.65 to 0.65 of the play height.
			explosion.setRandomRegion(new Rect(-MetricProvider.GamePlaySize.x * 0.2f, -MetricProvider.GamePlaySize.y * 0.65f, MetricProvider.GamePlaySize.x * 0.4f, (MetricProvider.GamePlaySize.y * 0.65f) * 2));
			explosion.transform.parent = SceneReferences.Instance.DisArmSplatContainer.transform;
			explosion.name = this.name + "***  E X P L O S I O N";
			explosion.Mosquito = mosquito;
			explosion.Sprite.position = transform.position;
			explosion.audio.loop = false;
			explosion.gameObject.active = true;
		}

		explosionThrottle++;
	}

	/// <summary>
	/// Only Dead may interrupt a playing animation, whether it is the state being left or the one
	/// about to play.
	/// </summary>
	bool ShouldAlwaysPlayAnimation(MonkeyState state)
	{
		switch (state)
		{
			case MonkeyState.Dead:
				return true;
		}

		return false;
	}

	bool IgnoreFirstAnimation(MonkeyState state)
	{
		switch (state)
		{
			case MonkeyState.Happy:
			case MonkeyState.Tired:
			case MonkeyState.AlmostDead:
				return true;
		}

		return false;
	}

	void PlayAnimation(MonkeyState state)
	{
		// Width is the state's ratio times a fixed height of 800, and shiftX moves the sprite by a
		// third of the amount that width exceeds 526. For Swat, 0.93955225 × 800 ≈ 751.6 gives a
		// shift of about (751.6 − 526) / 3 ≈ 75.2. OnAnimationFrame applies the stored scale and
		// position; Unknown falls to the Idle case.
		bool ignorePlayingCheck = ShouldAlwaysPlayAnimation(state);
		if (!ignorePlayingCheck)
		{
			if (sprite.isPlaying || sprite.isPlayingPartly)
			{
				return;
			}
		}

		Texture imageForSize;
		OTAnimation animation = null;
		float monkeyWidthPerSec = 0.6574627f;
		float shiftX = 0.0f;
		bool anyAnim = booleanRandom.Random() == 0;
		switch (state)
		{
			case MonkeyState.Bored:
				imageForSize = imageForBoredSize;
				animation = boredAnim;
				break;
			case MonkeyState.Scared:
				imageForSize = imageForScaredSize;
				animation = scaredAnim;
				break;
			case MonkeyState.Swat:
				monkeyWidthPerSec = 0.93955225f;
				imageForSize = imageForSwatSize;
				animation = swatAnim;
				break;
			case MonkeyState.Happy:
				imageForSize = MonkeyMoods[0].imageForSize;
				animation = anyAnim ? MonkeyMoods[0].animation : MonkeyMoods[0].animationSecondary;
				break;
			case MonkeyState.Idle:
			default:
				imageForSize = MonkeyMoods[1].imageForSize;
				animation = anyAnim ? MonkeyMoods[1].animation : MonkeyMoods[1].animationSecondary;
				break;
			case MonkeyState.Tired:
				imageForSize = MonkeyMoods[2].imageForSize;
				animation = MonkeyMoods[2].animation;							
				break;
			case MonkeyState.AlmostDead:
				monkeyWidthPerSec = 0.7238806f;
				imageForSize = MonkeyMoods[3].imageForSize;
				animation = MonkeyMoods[3].animation;
				break;
			case MonkeyState.Dead:
				monkeyWidthPerSec = 1.4664179f;
				imageForSize = MonkeyMoods[4].imageForSize;
				animation = MonkeyMoods[4].animation;
				break;
		}

		float monkeyHeight = 800.0f;
		float monkeyWidth = monkeyWidthPerSec * monkeyHeight;
		shiftX = (monkeyWidth - 526.0f) / 3.0f;

		sprite.animation = animation;
		nextLocalScale = new Vector3(monkeyWidth, monkeyHeight, 1);
		nextLocalPosition = new Vector3(initialSpriteTransform.x + shiftX, initialSpriteTransform.y);
		sprite.image = imageForSize;
		sprite.Play();
	}

	void UpdateStateByHealth()
	{
		// With limits 0, 25, 50, 75 and 100, a health of 40 matches the 50 mood. If the state is
		// now Dead, health is clamped to zero; with no matching mood, nothing changes.
		foreach (var mood in moods)
		{
			if (health <= mood.HealthLimit)
			{
				State = mood.MonkeyState;
				playInterval = mood.PlayInterval;

				if (State == MonkeyState.Dead)
				{
					health = 0;
				}
				
				return;
			}
		}
	}

	/// <summary>
	/// Applies the scale and position that PlayAnimation prepared for the new animation.
	/// </summary>
	void OnAnimationFrame(OTObject owner)
	{
		this.sprite.transform.localScale = nextLocalScale;
		this.sprite.transform.localPosition = nextLocalPosition;
	}

	void OnAnimationFinish(OTObject owner)
	{
	}

	public override void OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		// The tap becomes a ray from the top screen's camera, and the ray's origin is tested; a
		// hit advances the state.
		GameScreen gameScreen = Singleton<Assets._Scripts.Infrastructure.Screen.ScreenManager>.Instance.TopScreen;
		Ray ray = gameScreen.Camera.ScreenPointToRay(fingerPos);

		if (TestHit(ray.origin))
		{
			State = State.Next();
		}
	}

	/// <summary>
	/// Casts along +z from the target at the monkey's depth; a hit counts only if the struck object
	/// has the same name as Colliders[0].
	/// </summary>
	public bool TestHit(Vector2 target)
	{
		rayPosition.x = target.x;
		rayPosition.y = target.y;
		rayPosition.z = this.transform.position.z;
		RaycastHit hit;

		Ray ray = new Ray(rayPosition, rayDirection);
		if (!Physics.Raycast(ray, out hit))
		{
			return false;
		}

		return hit.collider.gameObject.name == Colliders[0].gameObject.name;
	}

	void StopAllAttacksAndFeeds()
	{
		Transform container = SceneReferences.Instance.MosquitoContainer.transform;
		foreach (Transform t in container)
		{
			MosquitoBase mosquito = t.GetComponent<MosquitoBase>();
			if (mosquito == null)
				continue;

			if (mosquito.State == InsectState.Attack)
			{
				mosquito.State = InsectState.Flying;
			}

			if (mosquito.State == InsectState.Feed)
			{
				mosquito.State = InsectState.Full;
			}
		}
	}

	public Vector2 GetRandomMonkeyHit()
	{
		Vector2 rand = Vector2.zero;
		// Tries up to 101 random points in the sprite rectangle and falls back to the sprite
		// position if none of them hits.
		for (int i = 0; i <= 100; i++)
		{
			rand = new Vector2(hitRandomizedValueX.Random(), hitRandomizedValueY.Random());
			if (TestHit(rand))
				return rand;
		}

		return Sprite.position;
	}

	public void Reset()
	{
		// Stopping the animation first keeps a playing animation from blocking the state change
		// that health 100 brings.
		Sprite.Stop();
		Health = 100;
		UpdateStateByHealth();

		lastPlayed = 0.0f;
		nextPlay = playInterval.Random();
	}

	public int GetStars()
	{
		// 75 and above gives 3 stars, 50 up to 75 gives 2, and anything lower gives 1.
		if (Health >= 75.0f)
		{
			return 3;		
		}
		else if (Health >= 50.0f)
		{
			return 2;
		}

		return 1;
	}

	public void setPosition(Vector3 position)
	{
		this.sprite.position = position;
		// Also becomes the base position that PlayAnimation's shiftX offsets.
		initialSpriteTransform = position;
	}
}
