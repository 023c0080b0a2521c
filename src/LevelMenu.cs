/*
 * Level selection menu. Activate syncs the audio toggles, refreshes the level buttons, lays out
 * the edge buttons from MetricProvider.GamePlaySize and checks for pending unlock errors.
 * Action(context) opens the unlock overlay for context 777, and otherwise passes the level index
 * to the stage menu and hides itself. The overlay's close callback buys, restores or unlocks the
 * ad version, then refreshes the unlock button and pending text. Back closes an open unlock
 * overlay first and otherwise returns to the title menu.
 */
using UnityEngine;
using System;

public class LevelMenu : MenuBase, IActionListener
{
	// Private Components of prefab
	public LevelButtons LevelButtons;

	public ToggleButtonBehaviour MusicButton;
	public ToggleButtonBehaviour SoundButton;

	public BackButton backButton;
	public GameObject pendingText;
	public GameObject rateButton;
	public GameObject unlockButton;

	// internal
	protected void Awake ()
	{
		base.Awake ();
	}

	protected void Start ()
	{
		base.Start ();
		AudioManager.PlayMusic (this.Music, true);
		
		// The rate and unlock buttons sit 150 units in from opposite sides, e.g. GamePlaySize.x
		// 720 gives x 570 and -570.
		float rateX = MetricProvider.GamePlaySize.x - 150f;
		this.rateButton.transform.position = new Vector3 (rateX, this.rateButton.transform.position.y, rateButton.transform.position.z);
		
		float unlockX = -MetricProvider.GamePlaySize.x + 150f;
		this.unlockButton.transform.position = new Vector3 (unlockX, unlockButton.transform.position.y, unlockButton.transform.position.z);
	}

	protected void Update ()
	{
		base.Update ();
	}

	public void Action ()
	{
	}

	public void Action (object context)
	{
		// 777 is the context LevelButtons gives to lock-covered buttons; any other context is cast
		// to the level index for the stage menu.
		if (context != null && (int)context == 777) {
			SceneReferences.Instance.Overlay.Show (this.unlockOverlayClose, OverlayType.Unlock);
		} else {
			StageMenu stageMenu = SceneReferences.Instance.StageMenu;
			stageMenu.CurrentLevelIndex = (int)context;

			stageMenu.Show (null);
			this.Hide ();
		}
	}

	protected override void Activate ()
	{
		// The hierarchy is activated before base.Activate, and running coroutines and tweens are
		// stopped before the layout is redone.
		gameObject.SetActiveRecursively (true);
		
		base.Activate ();
		
		StopAllCoroutines ();
		iTween.Stop ();
		
		MusicButton.State = SceneReferences.Instance.Settings.Music;
		SoundButton.State = SceneReferences.Instance.Settings.FlySound;
		LevelButtons.Refresh ();
		
		// Back button
		float backX = -MetricProvider.GamePlaySize.x + backButton.sprite.size.x;
		backButton.transform.position = new Vector3 (backX, backButton.transform.position.y, backButton.transform.position.z);
		
		float rateX = MetricProvider.GamePlaySize.x - 150f;
		this.rateButton.transform.position = new Vector3 (rateX, this.rateButton.transform.position.y, rateButton.transform.position.z);
		
		
		// Music sits 100 in from the right and sound 125 further left, e.g. GamePlaySize.x 720
		// gives 620 and 495.
		float audioX = MetricProvider.GamePlaySize.x - 100f;
		MusicButton.transform.position = new Vector3 (audioX, MusicButton.transform.position.y, MusicButton.transform.position.z);
		audioX -= 125f;
		SoundButton.transform.position = new Vector3 (audioX, SoundButton.transform.position.y, SoundButton.transform.position.z);
		
		this.updateShowPending ();
		this.delayedErrorCheck ();
		this.refreshUnlockButton ();
	}

	public void refreshUnlockButton ()
	{
		unlockButton.SetActiveRecursively (!SceneReferences.Instance.Settings.UnlockAllLevels);
	}

	/// <summary>
	/// A stored failure error takes priority over a stored cancel error; whichever one is shown,
	/// the pending text is refreshed afterwards.
	/// </summary>
	private void delayedErrorCheck ()
	{
		if (SceneReferences.Instance.Settings.ShowFailedErrorLater) {
			SceneReferences.Instance.unlockFailed ();
			updateShowPending ();
		} else if (SceneReferences.Instance.Settings.ShowCancelErrorLater) {
			SceneReferences.Instance.unlockCancelled ();
			updateShowPending ();
		}
	}

	public void updateShowPending ()
	{
		pendingText.SetActiveRecursively (SceneReferences.Instance.Settings.UnlockPending);
	}

	/// <summary>
	/// Context 6 turns kids mode on and any other context turns it off; both branches mark the
	/// question as asked, then the error check runs after a one-second wait.
	/// </summary>
	private void modeOverlayClose (object context)
	{
		if (context != null && (int)context == 6) {
			SceneReferences.Instance.Settings.isKidsMode = true;
			SceneReferences.Instance.Settings.isKidsModeAsked = true;
		} else {
			SceneReferences.Instance.Settings.isKidsMode = false;
			SceneReferences.Instance.Settings.isKidsModeAsked = true;
		}
		StartCoroutine (this.WaitForSecondsThen (1f, dummy => delayedErrorCheck (), null));
	}

	/**
 * If the user exits the screen by clicking on overlay, the parameter context contains the ID of the exit button	
 **/
	private void unlockOverlayClose (object context)
	{
		// A missing context counts as 0 and falls into the last branch.
		int id = context != null ? (int)context : 0;
		
		if (id == 7) { 
			SceneReferences.Instance.tryPurchaseGame ();
		} else if (id == 9) {
			SceneReferences.Instance.restoreTransactions ();
		} else {
			SceneReferences.Instance.unlockAdVersion (); // called in either case
			LevelButtons.Refresh ();
		}
		// Runs for every id.
		unlockButton.SetActive (!SceneReferences.Instance.Settings.UnlockAllLevels);
		updateShowPending ();
	}

	protected override void DeActivate ()
	{
		// Coroutines and tweens are stopped before the hierarchy is deactivated.
		StopAllCoroutines ();
		iTween.Stop ();
		
		gameObject.SetActiveRecursively (false);
	}

	/// <summary>
	/// With no overlay shown, returns to the title and clears isKidsModeAsked; with the unlock
	/// overlay shown, only hides it; any other overlay type is left open.
	/// </summary>
	public override void Back ()
	{
		if (!SceneReferences.Instance.Overlay.isShown ()) {
			this.Hide ();
			SceneReferences.Instance.TitleMenu.Show (null);
			AudioManager.Play (SceneReferences.Instance.TitleMenu.audio, AudioType.UISound);
			SceneReferences.Instance.Settings.isKidsModeAsked = false;
		} else if (SceneReferences.Instance.Overlay.getType () == OverlayType.Unlock) {
			SceneReferences.Instance.Overlay.Hide (null);
		}
	}
}
