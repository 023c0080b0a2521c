/*
 * Title screen, plus two serializable min–max ranges used for random values. While the title menu
 * is active, a coroutine spawns a random demo mosquito into a container at random intervals;
 * deactivating stops it and hides the container. Play-button contexts set kids mode and open the
 * level menu, skip straight to the first stage, or open the unlock overlay. Back opens the bye
 * menu, or closes the unlock overlay if it is showing.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Random draws a float between the bounds, both included; equal bounds such as (2,2) always give
/// that value.
/// </summary>
[System.Serializable]
public class FloatRandomizedValue {
	
	public float MinimumValue;
	
	public float MaximumValue;
	
	public FloatRandomizedValue(float minimumValue, float maximumValue) {
		this.MinimumValue = minimumValue;
		this.MaximumValue = maximumValue;
	}
	
	public float Random() {
		
		return UnityEngine.Random.Range(MinimumValue, MaximumValue);
		
	}
	
	/// <summary>
	/// Range(0,2) on ints returns 0 or 1, so each sign is equally likely; for example, (1,2) gives
	/// a value in -2..-1 or 1..2.
	/// </summary>
	public float RandomWithRandomSign() {
		return Random() * (UnityEngine.Random.Range(0, 2) == 0 ? 1f : -1f);
	}
	
	public Vector2 RandomVector2WithRandomSigns() {
		// Each component gets its own magnitude and its own sign.
		return new Vector2(RandomWithRandomSign(), RandomWithRandomSign());
	}
	
	public void Multiply(float m) {
		
		MinimumValue *= m;
		MaximumValue *= m;
		
	}
		
}

[System.Serializable]
public class IntRandomizedValue {
	
	public int MinimumValue;
	
	public int MaximumValue;
	
	public IntRandomizedValue(int minimumValue, int maximumValue) {
		this.MinimumValue = minimumValue;
		this.MaximumValue = maximumValue;
	}
	
	/// <summary>
	/// One is added to the maximum because integer Range excludes it, so (1,3) can return 1, 2 or
	/// 3.
	/// </summary>
	public int Random() {
		
		return UnityEngine.Random.Range(MinimumValue, MaximumValue + 1);
	}
	
	public Vector2 RandomVector2() {
		
		return new Vector2(Random(), Random());
		
	}
	
	public int RandomWithRandomSign() {
		return Random() * (UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1);
	}
	
	public Vector2 RandomVector2WithRandomSigns() {
		return new Vector2(RandomWithRandomSign(), RandomWithRandomSign());
	}
	
	/// <summary>
	/// Bounds are rounded after scaling, and Mathf.Round sends halves to the even integer: (3,5)
	/// times 1.5 becomes (4,8).
	/// </summary>
	public void Multiply(float m) {
		
		MinimumValue = (int)Mathf.Round(MinimumValue * m);
		MaximumValue = (int)Mathf.Round(MaximumValue * m);
		
	}
	
	/// <summary>
	/// True only for the range 0..0.
	/// </summary>
	public bool IsEmpty() {
		return MaximumValue == 0 && MinimumValue == 0;
	}
	
}

public class TitleMenu : MenuBase, IActionListener {
	
	/// <summary>
	/// Applied to the AudioSource of each demo mosquito as it spawns.
	/// </summary>
	public float MosquitoVolume;
	
	public FloatRandomizedValue NewMosquitoTimeInterval = new FloatRandomizedValue(2f, 2f);

	
	public GameObject MosquitoContainer;
	
	public SimpleButtonBehaviour PlayButton;
	
	public ToggleButtonBehaviour MusicButton;
	public ToggleButtonBehaviour SoundButton;
	
	public GameObject rateButton;
	
	public GameObject unlockButton;
		
	private bool startLogged;
	
	// Use this for initialization
	protected new void Awake () {

		base.Awake();
		
	}
	
	// Use this for initialization
	protected new void Start () {
		
		base.Start();
		
		// The guard makes tracking and button placement happen at most once per instance.
		if (startLogged) {
			return;
		}
		
		startLogged = true;
		
		Analytics.Instance.TrackAppStartForRealTime();
		
		float rateX =  MetricProvider.GamePlaySize.x-150;  		
		rateButton.transform.position = new Vector3(rateX,rateButton.transform.position.y,rateButton.transform.position.z);	
		
		float unlockX =  -MetricProvider.GamePlaySize.x+150;  		
		unlockButton.transform.position = new Vector3(unlockX,unlockButton.transform.position.y,unlockButton.transform.position.z);
		
		if(DateTime.Compare(DateTime.Now,new DateTime(2013,1,1) )<0) {
			SceneReferences.Instance.unlockGame(false);	
		}
		
	}
	
	/// <summary>
	/// Loops without end: it spawns at once, then waits a freshly drawn interval (2 seconds with
	/// the default range). Only the StopCoroutine and StopAllCoroutines calls in Activate and
	/// DeActivate end it.
	/// </summary>
	private IEnumerator MosquitoGenerator(){
		
		while (true) {
			
			CreateMosquito();
			
			yield return new WaitForSeconds(NewMosquitoTimeInterval.Random());
		
		}
	}
	
	private void CreateMosquito () {
				
		// The same index picks the prefab and is cast to MosquitoType for the name, so the enum
		// order has to match the Mosquitos array.
		int mosquitoIndex = UnityEngine.Random.Range(0, SceneReferences.Instance.Mosquitos.Length);
		
		MosquitoType mosquitoType = (MosquitoType)mosquitoIndex;
				
		InsectBase mosquito = (Instantiate(SceneReferences.Instance.Mosquitos[mosquitoIndex].gameObject) as GameObject).GetComponent<InsectBase>();
		mosquito.transform.parent = MosquitoContainer.transform;
		
		// InsectId is post-incremented, so each spawned insect gets a distinct number.
		mosquito.name = mosquitoType.ToString() + " (#" + InsectBase.InsectId++ + ")";
		
		// ExitTime is always 2 seconds. It is set before the fly behaviour is initialised and the
		// insect is put in demo mode, and the object is activated last.
		mosquito.ExitTime = new FloatRandomizedValue(2f, 2f);

		mosquito.InitFlyBehaviourProvider();
		mosquito.SetDemo();
				
		mosquito.gameObject.active = true;
		
		mosquito.GetComponent<AudioSource>().volume = MosquitoVolume;
	}
	
	// Update is called once per frame
	protected new void Update () {
		
		base.Update();					
		
	}
	
	public void Action() {
		
		SceneReferences.Instance.LevelMenu.Show();
		
		Hide();
		
	}
	
	public void Action (object context) {
		
		// The context must be a boxed int; values matching no PlayButtonAction do nothing.
		if((int)context == (int)PlayButtonAction.START_KIDS){
			SceneReferences.Instance.Settings.isKidsMode = true;
			SceneReferences.Instance.Settings.isKidsModeAsked = true;
			Action();
		}else if((int)context == (int)PlayButtonAction.START_ADULTS){      
			SceneReferences.Instance.Settings.isKidsMode = false;
			SceneReferences.Instance.Settings.isKidsModeAsked = true;
			Action();
		}else if((int)context == (int)PlayButtonAction.SKIP){ 
			// SKIP bypasses the level menu, starting level 0, stage 0 in adult mode.
			SceneReferences.Instance.PrepareAndStartStage(0,0,false);
			SceneReferences.Instance.Settings.isKidsMode = false;
			SceneReferences.Instance.Settings.isKidsModeAsked = true;
			Hide();
		}else if((int)context == (int)PlayButtonAction.UNLOCKSTAGE) {
			SceneReferences.Instance.Overlay.Show(unlockOverlayClose, OverlayType.Unlock);
		}
	}
	
	protected override void Activate ()
	{
		gameObject.SetActiveRecursively(true);
		
		base.Activate();
		
		refreshUnlockButton();
		
		base.StopAllCoroutines();
		
		iTween.Stop();
		
		// It is started by name because StopCoroutine with a string only stops coroutines started
		// that way; stopping first prevents a second generator.
		StopCoroutine("MosquitoGenerator");
		StartCoroutine("MosquitoGenerator");
		
		MusicButton.State = SceneReferences.Instance.Settings.Music;
		SoundButton.State = SceneReferences.Instance.Settings.FlySound;
		
		delayedErrorCheck();
		
	}
	
	public void refreshUnlockButton() {
		unlockButton.SetActiveRecursively(!SceneReferences.Instance.Settings.UnlockAllLevels);
	}

	protected override void DeActivate ()
	{
		StopCoroutine("MosquitoGenerator");
		
		base.StopAllCoroutines();
		
		iTween.Stop();
		
		// Spawned demo mosquitoes are hidden with the container, not destroyed here.
		MosquitoContainer.SetActiveRecursively(false);				
		
		gameObject.SetActiveRecursively(false);
		
	}
	
	public override void Back ()
	{
	
		base.Back();
		
		if(!SceneReferences.Instance.Overlay.isShown()){
			
			Hide();
			SceneReferences.Instance.ByeMenu.Show();
			
			AudioManager.Play(SceneReferences.Instance.ByeMenu.audio, AudioType.UISound);
		}else if( SceneReferences.Instance.Overlay.getType() == OverlayType.Unlock ){			
			SceneReferences.Instance.Overlay.Hide();
		}
								
	}
	
	
	/// <summary>
	/// A null context counts as 0. Any value other than the two named actions takes the ad-version
	/// unlock path, and the unlock button's visibility then follows UnlockAllLevels.
	/// </summary>
	void unlockOverlayClose(object context){
		
		int value = context != null ? (int)context : 0;
		
		if ( value == (int)UnlockOverlayAction.FULL_VERSION ) {		
			SceneReferences.Instance.tryPurchaseGame();
		} else if ( value == (int)UnlockOverlayAction.RESTORE_TRANSACTIONS) {
			SceneReferences.Instance.restoreTransactions();			
		} else{			
			SceneReferences.Instance.unlockAdVersion();			
		}
		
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
}
