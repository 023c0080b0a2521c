/*
 * Stage selection menu for one level. Setting CurrentLevelIndex loads that level's background from
 * Resources and unloads the previous one. Activating the menu refreshes the stage buttons, toggle
 * states and button positions and plays the level's music. A stage button either opens the unlock
 * overlay or hides the menu and starts that stage. CurrentLevelIndex must be set before Show,
 * because StageButtons.Refresh and PlayMusic both read it during Activate.
 */
using UnityEngine;

public class StageMenu : MenuBase, IActionListener {

	public Texture2D[] Backgrounds;
	public string[] BackgroundResourceNames;
	public Vector2[] BackgroundOriginalSizes;
	public AudioClip[] Musics;
	
	public StageButtons StageButtons;
	
	public ToggleButtonBehaviour MusicButton;
	public ToggleButtonBehaviour SoundButton;
	
	public BackButton backButton;
	
	public GameObject rateButton;
	public GameObject unlockButton;
		
	private string lastBackgroundImage = null;
	
	private int currentLevelIndex;
	/// <summary>
	/// Starts at -1 so the first assignment, even of 0, loads a background.
	/// </summary>
	private int lastLoadedLevelIndex = -1;
	
	// Use this for initialization
	protected new void Awake () {

		base.Awake();
		
	}
	
	// Use this for initialization
	protected new void Start () {
		
		base.Start();
		
		float rateX =  MetricProvider.GamePlaySize.x-150;  		
		rateButton.transform.position = new Vector3(rateX,rateButton.transform.position.y,rateButton.transform.position.z);
		
		float unlockX =  -MetricProvider.GamePlaySize.x+150;  		
		unlockButton.transform.position = new Vector3(unlockX,unlockButton.transform.position.y,unlockButton.transform.position.z);
	}
	
	// Update is called once per frame
	protected new void Update () {
		
		base.Update();							
	}
	
	public void Action() {
	}
	
	public void Action (object context) {
		
		// The context must be a boxed int. Any value other than UNLOCKSTAGE is taken as the stage
		// index of the current level.
		if((int)context == (int)StageButtonAction.UNLOCKSTAGE){
			SceneReferences.Instance.Overlay.Show(unlockOverlayClose, OverlayType.Unlock);
		}else{
			Hide();		
			SceneReferences.Instance.PrepareAndStartStage(currentLevelIndex, (int)context, true);
		}
	}
	
	void unlockOverlayClose(object context){
		
		// A null context counts as 0. Any value other than the two named actions takes the
		// ad-version unlock path.
		int value = context != null ? (int)context : 0;
		
		if ( value == (int)UnlockOverlayAction.FULL_VERSION ) {		
			SceneReferences.Instance.tryPurchaseGame();
		} else if ( value == (int)UnlockOverlayAction.RESTORE_TRANSACTIONS) {
			SceneReferences.Instance.restoreTransactions();			
		} else{			
			SceneReferences.Instance.unlockAdVersion();			
		}
		
		// Whichever path ran, the unlock button's visibility then follows UnlockAllLevels.
		unlockButton.SetActive(!SceneReferences.Instance.Settings.UnlockAllLevels);
	}
	
	/// <summary>
	/// If both flags are set, only the failure message is shown.
	/// </summary>
	private void delayedErrorCheck(){		
		if(SceneReferences.Instance.Settings.ShowFailedErrorLater){
			SceneReferences.Instance.unlockFailed();
		}else if(SceneReferences.Instance.Settings.ShowCancelErrorLater){
			SceneReferences.Instance.unlockCancelled();
		}		
	}

	public int CurrentLevelIndex {
		get {
			return currentLevelIndex;
		}
		set {
			
			currentLevelIndex = value;
			
			if (lastLoadedLevelIndex != currentLevelIndex) {
				
				Texture old = Background.image;			
				
				// The texture is loaded only when the resource name differs from the last one, so
				// levels that share a name keep the loaded texture.
				if (!BackgroundResourceNames[currentLevelIndex].Equals(lastBackgroundImage)) {
					Background.image = (Texture)Resources.Load(BackgroundResourceNames[currentLevelIndex], typeof(Texture));						
				}
				
				// The old texture is unloaded only if it was actually replaced, and then unused
				// assets are freed.
				if(old != null && Background.image != old){
					
					Resources.UnloadAsset(old);
					old = null;
					
					Resources.UnloadUnusedAssets();
				}
			
				lastBackgroundImage = BackgroundResourceNames[currentLevelIndex];				
				
				lastLoadedLevelIndex = currentLevelIndex;
				
			}
			
		}
	}	

	public override void Back ()
	{
	
		if(!SceneReferences.Instance.Overlay.isShown()){
			
			Hide();
			SceneReferences.Instance.LevelMenu.Show();
			AudioManager.Play(SceneReferences.Instance.LevelMenu.audio, AudioType.UISound);
		}else if( SceneReferences.Instance.Overlay.getType() == OverlayType.Unlock ){			
			SceneReferences.Instance.Overlay.Hide();
		}
						
	}

	protected override void Activate ()
	{
		
		// Coroutines and all running iTweens are stopped after base.Activate, which resets the
		// input delay and plays the level music.
		gameObject.SetActiveRecursively(true);
		
		base.Activate();

		base.StopAllCoroutines();
		
		iTween.Stop();
				
		StageButtons.Refresh();				
		
		MusicButton.State = SceneReferences.Instance.Settings.Music;
		SoundButton.State = SceneReferences.Instance.Settings.FlySound;
		
		//BackButton visibility
		float backX = -MetricProvider.GamePlaySize.x+backButton.sprite.size.x;			
		// The back button sits at the left edge, inset by its width. With gameplay width W, the
		// rate button goes at W-150, music at W-100 and sound at W-225.
		backButton.transform.position = new Vector3(backX,backButton.transform.position.y,backButton.transform.position.z);	
		//RateButton visibility
		float rateX =  MetricProvider.GamePlaySize.x-150;  		
		rateButton.transform.position = new Vector3(rateX,rateButton.transform.position.y,rateButton.transform.position.z);	
		//AudioButton visibility
		float audioX = MetricProvider.GamePlaySize.x-100;
		MusicButton.transform.position = new Vector3(audioX,MusicButton.transform.position.y,MusicButton.transform.position.z);
		audioX -= 125;
		SoundButton.transform.position = new Vector3(audioX,SoundButton.transform.position.y,SoundButton.transform.position.z);
		//UnlockButton visibility
		refreshUnlockButton();
		
		delayedErrorCheck();
						
	}
	
	public void refreshUnlockButton() {
		unlockButton.SetActiveRecursively(!SceneReferences.Instance.Settings.UnlockAllLevels);
	}

	protected  override void DeActivate ()
	{
		
		base.StopAllCoroutines();
		
		iTween.Stop();				
		
		gameObject.SetActiveRecursively(false);
		
	}
	
	/// <summary>
	/// Musics must have an entry for every level index used.
	/// </summary>
	protected override void PlayMusic() {
		AudioManager.PlayMusic(Musics[currentLevelIndex], true);
	}
}
