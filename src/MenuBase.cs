/*
 * Base for full-screen menus. Show moves the menu to the origin and activates it, and Hide moves
 * it far above the play area and deactivates it. For half a second after showing, and whenever it
 * is away from its show position, the menu ignores input; otherwise Escape calls Back, which
 * subclasses override. An optional action passed to Show runs once on the next hide.
 */
using UnityEngine;

public class MenuBase : InputListener {

	public OTSprite Background;
	public TextMesh MessageTextMesh;
	public AudioClip Music;

	public Vector2 BackgroundOriginalSize = Vector2.zero;

	protected Vector3 hidePosition;
	protected Vector3 showPosition;
	
	private System.Action hideAction = null;
	
	protected float InputIgnore = 0.5f;
	protected float InputIgnoreDelta;
	
	protected void Awake() {
		
		Background.size = MetricProvider.GetBackgroundClipSize(new Vector2(2840f, 1600f));
			
		// Three times the gameplay height above the origin, with the menu's own z kept.
		hidePosition = new Vector3(0f, (MetricProvider.GamePlaySize * 3f).y, transform.position.z);
		showPosition = new Vector3(0f, 0f, transform.position.z);
		
	}
	
	protected void Start() {
	
		if (audio != null) {
			audio.clip = SceneReferences.Instance.AudioReferences.DefaultBackSound;
		}
	
	}
	
	protected void Update() {
		
		// The timer counts even while the menu is inactive, so the ignore window measured from
		// Show or Activate always runs out.
		InputIgnoreDelta += Time.deltaTime;
		
		if (IsInactive) {
			return;
		}	
		
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Back();
		}		
		
	}
	
	protected bool IsInactive {
		get { return transform.position != showPosition || InputIgnoreDelta < InputIgnore; }
	}
	
	public string Message {
		get { return MessageTextMesh.text; }
		set { MessageTextMesh.text = value; }
	}

	public virtual void Hide() {		
		OnHideComplete();
	}
	
	/// <summary>
	/// The hide action is cleared after it runs, so it fires at most once per Show.
	/// </summary>
	public void OnHideComplete() {
	
		if (hideAction != null) {
			hideAction.Invoke();
			hideAction = null;
		}
	
		transform.position = hidePosition;
		
		DeActivate();	
	}
	
	public virtual void Show(System.Action hideAction = null) {
		
		InputIgnoreDelta = 0f;
		
		this.hideAction = hideAction;
		
		transform.position = showPosition;
		
		Activate();
		
	}
	
	protected virtual void Activate() {
		
		InputIgnoreDelta = 0f;
			
		gameObject.SetActiveRecursively(true);
		
		PlayMusic();
		
	}
	
	protected virtual void PlayMusic() {
		AudioManager.PlayMusic(Music, true);
	}
	
	protected virtual void DeActivate() {		
		gameObject.SetActiveRecursively(false);
	}
	
	public virtual void Back() {		
	}
	
}
