/*
 * Mosquito that takes two slaps. The first slap strips its armour: animations switch to the "-D"
 * framesets, any attack is cancelled, and a disarm sound and splat appear. Only a slap on the
 * already disarmed mosquito reaches the base slap handling. While the disarm is running, further
 * slaps are ignored; setting Disarmed clears that block.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ArmoredMosquito : MosquitoBase {
	
	public AudioClip DisArmSound;
	private float TouchDelayAfterDisarm = 0.5f;
	
	private bool disarmed = false;	
	
	/// <summary>
	/// The setter clears disarmInProgress, then reassigns State its current value so the base picks
	/// the frameset again, now with the "-D" suffix from GetAnimationFramesetName.
	/// </summary>
	public bool Disarmed {
		get {
			return disarmed;
		}
		set {
			disarmInProgress = false;
			disarmed = value;
			State = state;
			
			if (disarmed) {
				CancelAttack();
			}
			
		}
	}
	
	private InsectState preDisarmState;
	private bool disarmInProgress = false;
	
	/// <summary>
	/// A state whose name is X gives the frameset name X before disarming and X-D after.
	/// </summary>
	protected override string GetAnimationFramesetName(InsectState value) {
		return value.ToString() + (Disarmed ? "-D" : string.Empty);
	}
	
	// Use this for initialization
	protected new void Start () {
		
		base.Start();
		
		lifeCount = 1;
		
	}
	
	// Update is called once per frame
	protected new void Update () {
		
		if (PauseHelper.IsPaused) {
			return;
		}

		base.Update();					
		
	}
	
	public override void Slap() {
		
		if (isDemo) {
			return;
		}
		
		if (disarmInProgress) {
			return;
		}
		
		if (Disarmed) {
			base.Slap();
		}else{
		
			// The flag is set before the coroutine starts, so a second slap arriving in the same
			// window is dropped and cannot kill the mosquito.
			disarmInProgress = true;
			
			preDisarmState = State;
			
			PlayDisArmSound();
			
			StartCoroutine(Disarm());
		
		}
	}
	
	/// <summary>
	/// Outside demo mode nothing yields, so the whole body runs immediately inside StartCoroutine.
	/// In demo mode it waits one frame first.
	/// </summary>
	private IEnumerator Disarm() {	
		if (isDemo) {
			yield return 0;
		}
		Disarmed = true;																								
		
		InstantiateDisArmSplat();
						
	}
	
	private void InstantiateDisArmSplat() {
		
		// The splat is created under the shared container at the mosquito's position, gets the
		// disarm clip and is activated; its own Start plays and fades it.
		DisArmSplat disArmSplat = (Instantiate(SceneReferences.Instance.DisArmSplat.gameObject) as GameObject).GetComponent<DisArmSplat>();
		disArmSplat.init();
		disArmSplat.transform.parent = SceneReferences.Instance.DisArmSplatContainer.transform;
			
		disArmSplat.name = name + "***  D I S A R M";		
			
		disArmSplat.Mosquito = this;		 		
		disArmSplat.Sprite.position = transform.position;
		
		disArmSplat.audio.clip = DisArmSound;
		disArmSplat.audio.loop = false;
		
		disArmSplat.gameObject.active = true;
	}
	
	private void PlayDisArmSound() {
		
		AudioSource secondaryAudioSource = GetSecondaryAudioSource();
		
		if (secondaryAudioSource == null) {
			return;
		}
		
		secondaryAudioSource.clip = DisArmSound;
		secondaryAudioSource.loop = false;
		AudioManager.Play(secondaryAudioSource, AudioType.SlapSound);
	}
	
	/// <summary>
	/// Returns the first AudioSource on this object that is not playing, so a busy source is not
	/// given a new clip. Returns null when every source is playing, and then PlayDisArmSound plays
	/// nothing.
	/// </summary>
	private AudioSource GetSecondaryAudioSource() {
		var audioSources = from s in GetComponents<AudioSource>()
			where !s.isPlaying
				select s;
		if (audioSources.Count() == 0) {
			return null;
		}
		return audioSources.First();
	}

}
