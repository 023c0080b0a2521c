/*
 * Base behaviour for flying insects. Each frame it moves the sprite to its fly-behaviour
 * provider's position, and it changes animation and sound with its state. A tap slaps the nearest
 * unsplatted insect. A slap lowers the life count, sets Splat and plays a size bang tween; on the
 * last life it also fades the sprite, and tryDispose destroys the insect once both the slap sound
 * and the fade have finished. Fly and attack sounds are capped across all insects by static
 * counters: a counter rises when a sound starts and falls in a delayed Invoke callback or on
 * destroy.
 */
using UnityEngine;

public class InsectBase : InputListener, IPositionProvider
{
	/// <summary>
	/// Caps on simultaneous fly and attack sounds across all insects, checked against
	/// totalFlySounds and totalAttackSounds in PlaySound.
	/// </summary>
	public static readonly int maxFlySounds = 3;
	public static readonly int maxAttackSounds = 3;

	/// <summary>
	/// Set by SlapSoundComplete and SlapFadeOnComplete; tryDispose destroys the insect only when
	/// both are true.
	/// </summary>
	bool isSoundComplete = false;
	bool isFadeComplete = false;
	/// <summary>
	/// Cleared when an attack sound starts and set when it ends; until then PlaySound gives Full no
	/// sound, so it cannot cut the attack sound short.
	/// </summary>
	bool isAttackComplete = false;
	
	public AudioClip FlySound;
	public AudioClip SlapSound;
	public AudioClip AttackSound;
	public AudioClip PrepareToAttackSound;
	public static int InsectId = 0;
	public bool Z_Test_StayStill = false;

	public static int totalFlySounds = 0;
	public static int totalAttackSounds = 0;
	int counter = 0;
	OTAnimatingSprite sprite;
	protected InsectState state = InsectState.Flying;
	IFlyBehaviourProvider flyBehaviourProvider = null;
	protected Monkey monkey = null;
	bool isDisposed = false;
	
	public float SlapSizeFactor = 1.2f;
	public float SlapFadeTime = 2.5f;
	public iTween.EaseType SlapFadeEase = iTween.EaseType.easeInOutQuart;
	public float SlapBangTime = 0.4f;
	public iTween.EaseType SlapBangEase = iTween.EaseType.easeOutElastic;
	Vector2 originalSize = Vector2.zero;
	public FloatRandomizedValue ExitTime = new FloatRandomizedValue(8.0f, 16.0f);
	protected bool isDemo = false;
	protected bool isInWave= true;
	bool isPaused = false;
	protected float splatRotation = 0.0f;
	float splatRotationSpeed = 0.0f;
	/// <summary>
	/// Slap lowers this, and the fade and loss of input happen only at zero or below; Update stops
	/// moving the sprite once it falls below zero.
	/// </summary>
	protected int lifeCount = 1;
	/// <summary>
	/// Grows only on unpaused frames; ExitCandidate becomes true once it passes exitDeltaTime,
	/// which Start rolls from ExitTime.
	/// </summary>
	public float flyTime = 0.0f;
	public float exitDeltaTime = 0.0f;
	float startTime = 0.0f;
	/// <summary>
	/// Reused buffers, so tap handling and GetSlapee fill existing vectors instead of creating new
	/// ones.
	/// </summary>
	Vector3 fingerPosition3 = Vector3.zero;
	Vector2 worldPosition2 = Vector2.zero;
	Vector2 insectPosition = Vector2.zero;

	public int LifeCount
	{
		get
		{
			return this.lifeCount;
		}
	}

	public virtual void SetDemo()
	{
		// Demo insects ignore slaps and every state but Flying, and their sprite takes no input;
		// the sprite is looked up here if Awake has not done so yet.
		isDemo = true;
		if (sprite == null)
		{
			sprite = gameObject.GetComponent<OTAnimatingSprite>();
		}

		Sprite.registerInput = false;
	}

	protected void Awake()
	{
		spriteInit();
	}

	/// <summary>
	/// InitPosition runs only when the sprite is first found, parking it at (0, -1000) until Start
	/// places it; unset sounds fall back to the scene defaults.
	/// </summary>
	public void spriteInit() {
		if (sprite == null)
		{
			sprite = gameObject.GetComponent<OTAnimatingSprite>();
			InitPosition();
		}

		if (FlySound == null)
		{
			FlySound = SceneReferences.Instance.AudioReferences.DefaultMosquitoFlySound;
		}

		if (SlapSound == null)
		{
			SlapSound = SceneReferences.Instance.AudioReferences.DefaultSlapSound;
		}
	}
	
	protected virtual void InitPosition()
	{
		Sprite.position = new Vector2(0, -1000);
	}

	// Use this for initialization
	protected void Start()
	{
		// Rolls the exit time and the splat spin and binds to the monkey. With Z_Test_StayStill
		// the insect keeps its position and gets no fly provider.
		startTime = Time.time;
		exitDeltaTime = ExitTime.Random();
		flyTime = 0;		
		splatRotation = UnityEngine.Random.Range(0f, 360f);
		splatRotationSpeed = UnityEngine.Random.Range(100f, 1000f);
		State = InsectState.Flying;
		monkey = SceneReferences.Instance.Monkey.GetComponent<Monkey>();

		if (Z_Test_StayStill)
			return;

		InitFlyBehaviourProvider();
		Sprite.position = FlyBehaviourProvider.Position;
	}
	
	// Update is called once per frame
	protected void Update()
	{
		if (PauseHelper.IsPaused)
			return;	
		flyTime += Time.deltaTime;
		
		if (Z_Test_StayStill)
			return;

		if (State != InsectState.Feed && Sprite != null && lifeCount >= 0)
		{
			if (FlyBehaviourProvider == null)
			{
				InitFlyBehaviourProvider();
			}

			Sprite.position = FlyBehaviourProvider.Position;
		}

		if (State == InsectState.Splat)
		{
			Sprite.rotation = splatRotation;
		}
	
	}

	public virtual bool ExitCandidate
	{
		get 
		{
			return flyTime > exitDeltaTime;
		}
	}

	public virtual void ReleasedFromWave()
	{
		isInWave = false;
	}

	public void InitFlyBehaviourProvider()
	{
		// ExitTime doubles as the lock object. The null check makes this callable from both Start
		// and Update, and a StillFlyBehaviourProvider is used when the object has no
		// IFlyBehaviourProvider component.
		lock (ExitTime)
		{
			if (flyBehaviourProvider != null)
				return;
		
			flyBehaviourProvider = gameObject.GetComponent(typeof(IFlyBehaviourProvider)) as IFlyBehaviourProvider;
			if (flyBehaviourProvider == null)
			{
				flyBehaviourProvider = new StillFlyBehaviourProvider();
			}
			
			FlyBehaviourProvider.Init(this);
		}
	}

	public OTAnimatingSprite Sprite
	{
		get
		{
			return this.sprite;
		}
	}
	
	/// <summary>
	/// Reads and writes go through the virtual GetState and SetState, so a subclass can change
	/// either.
	/// </summary>
	public InsectState State
	{
		get
		{
			return GetState();
		}
		set
		{
			SetState(value);
		}
	}

	protected virtual InsectState GetState()
	{
		return state;
	}

	protected virtual void SetState(InsectState value)
	{
		// Looping is off only for Splat, so the splat animation ends and can fire
		// OnAnimationFinish. PlaySound runs before the frameset check, so setting the current
		// state again still reaches it; PlaySound returns early when the clip is already loaded.
		if (isDemo && (value != InsectState.Flying))
			return;

		sprite.looping = value != InsectState.Splat ;
		PlaySound(value);
		
		var animationFrameSet = GetAnimationFramesetName(value);
		if (sprite.animationFrameset == animationFrameSet)
		{
			return;
		}

		// State is still the old one here: leaving Splat restores the size that Slap saved.
		if (State == InsectState.Splat)
		{
			Sprite.size = originalSize;
		}

		// Stops any bang or fade tween, which would otherwise keep resizing or fading the sprite
		// in the new state.
		iTween.Stop(gameObject);
		sprite.animationFrameset = GetAnimationFramesetName(value);
		state = value;

		if (state == InsectState.Splat && lifeCount <= 0)
		{
			Sprite.registerInput = false;
		}
	}

	/// <summary>
	/// Slap hooks this only when the last life ends with a SlapFadeTime of zero; it hides the
	/// sprite at once and counts as the fade finishing.
	/// </summary>
	void OnAnimationFinish(OTObject owner)
	{
		if (State == InsectState.Splat)
		{
			iTween.Stop(gameObject);
			sprite.alpha = 0.0f;
			Sprite.size = originalSize;
			SlapFadeOnComplete();
		}
	}

	protected virtual  void PlaySound(InsectState state)
	{
		AudioSource source = GetComponent<AudioSource>();
		if (source == null) return;

		AudioClip clip = null;
		bool loop = true;
		bool mayNotPlay = false;
		float volume = 0.5f;
		ulong delay = 0;
		// Splat plays the slap sound once. Feed plays the attack sound, looping except for
		// exploders. Every other state, Flying included, plays the fly sound with a random delay
		// from 0 to 999 passed to AudioManager.
		switch (state)
		{
			case InsectState.Splat:
				clip = SlapSound;
				loop = false;
				volume = 0.35f;
				break;

			case InsectState.Feed:
				clip = AttackSound;
				loop = !(this is ExploderMosquito);
				volume = 0.45f;
				lock (this)
				{
					mayNotPlay = totalAttackSounds >= maxAttackSounds;
				}
				break;

			default:
				clip = FlySound;
				loop = true;
				volume = 0.15f;
				delay = (ulong)UnityEngine.Random.Range(0, 1000);
				lock (this)
				{
					mayNotPlay = totalFlySounds >= maxFlySounds;
				}
				break;
		}

		// Full uses the fly clip but waits until the attack sound has finished;
		// AttackSoundComplete then calls PlaySound again.
		if (state == InsectState.Full && !isAttackComplete)
		{
			return;
		}

		// Over the cap, the source is silenced rather than queued.
		if (mayNotPlay)
		{
			source.Stop();
			return;
		}

		// A clip that is already loaded is taken as already playing, so the counters are not
		// raised twice.
		if (source.clip == clip)
		{
			return;
		}

		if (clip == null)
		{
			source.Stop();
			source.clip = null;
			return;
		}
		
		source.clip = clip;
		source.loop = loop;
		source.volume = volume;
		AudioManager.Play(source, loop ? AudioType.FlySound : AudioType.SlapSound, delay);

		// Each started sound schedules its completion callback after the clip's length. The
		// callbacks lower the shared counters or mark the slap sound as done for disposal.
		if (state == InsectState.Splat)
		{
			Invoke("SlapSoundComplete", source.clip.length);
		}
		else if (state == InsectState.Feed)
		{
			lock (this)
			{
				totalAttackSounds++;
				isAttackComplete = false;
			}

			Invoke("AttackSoundComplete", source.clip.length);
		}
		else
		{
			lock (this)
			{
				totalFlySounds++;
			}

			Invoke("FlySoundComplete", source.clip.length);
		}
	}

	protected virtual string GetAnimationFramesetName(InsectState value)
	{
		return value.ToString();
	}

	public IFlyBehaviourProvider FlyBehaviourProvider
	{
		get
		{
			return this.flyBehaviourProvider;
		}
	}

	public Vector2 Position
	{
		get
		{
			return Sprite.position;
		}
	}

	public virtual bool NoRandomStartPosition
	{
		get
		{
			return false;
		}
	}

	public bool IsDisposed
	{
		get
		{
			return this.isDisposed;
		}
	}

	public bool IsPaused
	{
		get
		{
			return this.isPaused;
		}
		set
		{
			SetPaused(isPaused, value);
		}
	}

	protected virtual void SetPaused(bool old, bool value)
	{
		isPaused = value;	
	}

	public override void OnFingerDown (int fingerIndex, Vector2 fingerPos)
	{
		fingerPosition3.Set(fingerPos.x, fingerPos.y, 0);
		Vector3 worldPosition = Camera.main.ScreenToWorldPoint(fingerPosition3);
		worldPosition2.Set(worldPosition.x, worldPosition.y);

		var toSlap = GetSlapee(worldPosition);
		toSlap.Slap();
	}

	/// <summary>
	/// Picks the unsplatted insect whose local position is nearest the tap point by squared
	/// distance. The search starts from this insect, so if it throws or finds no candidate, the
	/// tapped insect itself is slapped.
	/// </summary>
	InsectBase GetSlapee(Vector2 splatPosition)
	{
		InsectBase result = this;
		try
		{
			float minSqrMagnitude = float.MaxValue;
			SceneReferences.Instance.ForEachInsect<InsectBase>((ins) =>
			{
				if (ins.State == InsectState.Splat)
					return;

				insectPosition.Set(ins.transform.localPosition.x, ins.transform.localPosition.y);
				float sqrMagnitude = (splatPosition - insectPosition).sqrMagnitude;
				if (sqrMagnitude < minSqrMagnitude)
				{
					minSqrMagnitude = sqrMagnitude;
					result = ins;
				}
			});
		}
		catch (System.Exception e)
		{
			DebugX.LogError(e);
		}

		return result;
	}

	/// <summary>
	/// Ignored in demo mode and for an insect already splatted or disposed. The first slap releases
	/// the insect from its wave; in this class ReleasedFromWave clears isInWave, so the release
	/// happens once.
	/// </summary>
	public virtual void Slap()
	{
		if (isDemo) return;

		if (State == InsectState.Splat || IsDisposed)
		{
			return;
		}
		
		if (isInWave)
		{
			FlyBehaviourProvider.ReleaseFromWave();
			ReleasedFromWave();
		}

		SceneReferences.Instance.IncrementSplat();
		lifeCount--;
		State = InsectState.Splat;

		// Saved after the state change, so leaving Splat restores it and the bang scales from it.
		// For a 100-wide sprite the bang runs from 50 to 120 with the default factor of 1.2, and
		// SlapBangOnComplete then restores 100.
		originalSize = Sprite.size;
		if (SlapBangTime > 0)
		{
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", 0.5,
				"to", SlapSizeFactor,
				"time", SlapBangTime,
				"onupdate", "SlapBangOnUpdate",
				"oncomplete","SlapBangOnComplete",
				"easetype", SlapBangEase));
		}
		else
		{
			sprite.size *= SlapSizeFactor;
		}

		// On the last life the sprite fades over SlapFadeTime. With no fade time, the end of the
		// non-looping splat animation stands in for the fade. With lives left, no finish handler
		// is set.
		if (lifeCount <= 0 && SlapFadeTime > 0)
		{
			iTween.ValueTo(gameObject, iTween.Hash(
					"from", 1.0,
					"to", 0.0,
					"time", SlapFadeTime,
					"onupdate", "SlapFadeOnUpdate",
					"oncomplete", "SlapFadeOnComplete",
					"easetype", SlapFadeEase));

			sprite.onAnimationFinish = null;
		}
		else if (lifeCount <= 0)
		{
			sprite.onAnimationFinish = OnAnimationFinish;
		}
		else
		{
			sprite.onAnimationFinish = null;
		}
	}

	protected virtual void SlapFadeOnUpdate(float value)
	{
		sprite.alpha = value;
	}

	protected virtual void SlapFadeOnComplete()
	{
		sprite.size = originalSize;
		lock (this)
		{
			isFadeComplete = true;
			tryDispose();
		}
	}

	void SlapSoundComplete()
	{
		lock (this)
		{
			isSoundComplete = true;
			tryDispose();
		}
	}

	void FlySoundComplete()
	{
		lock (this)
		{
			totalFlySounds--;
		}
	}

	void AttackSoundComplete()
	{
		lock (this)
		{
			// Frees an attack slot, then replays the current state's sound; this is what lets a
			// Full insect start its delayed fly sound.
			totalAttackSounds--;
			isAttackComplete = true;
			PlaySound(state);
		}
	}

	void tryDispose()
	{
		lock (this)
		{
			if (isSoundComplete && isFadeComplete)
			{
				Dispose();
			}
		}
	}

	protected virtual void SlapBangOnUpdate(float value)
	{
		sprite.size = originalSize * value;
	}

	protected virtual void SlapBangOnComplete()
	{
		Sprite.size = originalSize;
	}

	public virtual void Dispose()
	{
		try
		{
			// The flag makes repeated calls harmless. Detaching from the parent removes the insect
			// at once from container loops such as ExploderMosquito.Slap and
			// StopAllAttacksAndFeeds, before Unity's deferred Destroy takes effect.
			if (IsDisposed)
				return;
		
			isDisposed = true;
			transform.parent = null;
			Destroy(gameObject);
		}
		catch (System.Exception)
		{
		}
	}	

	// Destroy drops the pending sound callbacks, so the sounds this insect still counts are
	// released here; otherwise the shared caps would keep later insects silent.
	void OnDestroy()
	{
		if (IsInvoking("FlySoundComplete"))
			totalFlySounds--;
		if (IsInvoking("AttackSoundComplete"))
			totalAttackSounds--;
	}

	/// <summary>
	/// These forward per-axis attack updates and the attack's completion to the fly provider,
	/// tagging each value with its axis.
	/// </summary>
	void AttackOnUpdatePX(float value)
	{
		FlyBehaviourProvider.AttackOnUpdate(value, "X");
	}

	void AttackOnUpdatePY(float value)
	{
		FlyBehaviourProvider.AttackOnUpdate(value, "Y");
	}

	void AttackOnCompleteP()
	{
		FlyBehaviourProvider.AttackOnComplete();
	}


	/// <summary>
	/// Reaching the end of an attack switches to Feed, and through PlaySound this starts the attack
	/// sound.
	/// </summary>
	public virtual void EndOfAttack()
	{

		State = InsectState.Feed;
	}

	public virtual void CancelAttack()
	{
		FlyBehaviourProvider.CancelAttack();
	}

}
