/*
 * Splat effect placed when a mosquito is disarmed. On Start it takes a random rotation and an
 * optional random offset and plays its sound. If the mosquito has a positive SlapBangTime, it also
 * pops its size from half to full. Its alpha then fades from 1 to 0 over one second, after which
 * it destroys itself. Mosquito must be set before Start runs, since it is read there and then
 * cleared.
 */
using System;
using UnityEngine;

public class DisArmSplat : SpriteBehaviour {
	
	public new void Awake () {	
		base.Awake();
	}

	private Vector2 originalSize;
	
	private bool isDisposed = false;
	
	public MosquitoBase Mosquito { get; set; }

	private bool doRandomRegion = false;
	
	private Rect randomRegion = new Rect(0f, 0f, 0f, 0f);

	private bool doRotation = true;
	
	public void setDoRotation(bool rotation) {
		doRotation = rotation;
	}
	
	/// <summary>
	/// Must be called before Start. The offset is drawn inside the rect and added to the current
	/// position; for example, a rect of (-10,-10,20,20) moves the splat up to 10 units each way.
	/// </summary>
	public void setRandomRegion(Rect r) {
		doRandomRegion = true;
		randomRegion = r;
	}
	
	// Use this for initialization	
	public new void Start () {
		
		Sprite.rotation = doRotation ? UnityEngine.Random.Range(0f, 360f) : 0f;
		
		if(doRandomRegion){
		
			Sprite.transform.position = new Vector3( 
				Sprite.transform.position.x + UnityEngine.Random.Range(randomRegion.x, randomRegion.x + randomRegion.width), 
				Sprite.transform.position.y + UnityEngine.Random.Range(randomRegion.y, randomRegion.y + randomRegion.height),
				Sprite.transform.position.z);
		}
		
		base.Start();

		float fadeTime = 0.5f;
		float disappearTime = 1f;
		
		// Captured before the tweens start, so the bang scales relative to it and
		// SlapBangOnComplete restores it exactly.
		originalSize = Sprite.size;
		
		AudioManager.Play(audio, AudioType.SlapSound);
		
		if (Mosquito.SlapBangTime > 0f) {
			iTween.ValueTo(gameObject, iTween.Hash("from", 0.5, "to", 1d, "time", fadeTime, "onupdate", "SlapBangOnUpdate", "oncomplete", "SlapBangOnComplete", "easetype", iTween.EaseType.easeOutBack));	
		}
		
		iTween.ValueTo(gameObject, iTween.Hash("from", 1d, "to", 0d, "time", disappearTime, "onupdate", "SlapFadeOnUpdate", "oncomplete", "SlapFadeOnComplete", "easetype", iTween.EaseType.easeOutBack));			
		
		// Cleared so the splat keeps no reference to the mosquito after it starts.
		Mosquito = null;				
					
	}	
	
	// Update is called once per frame
	void Update () {
		
		base.Update();
		
	}
	
	protected virtual void SlapFadeOnUpdate(float value) {
		
		Sprite.alpha = value;
				
	}
	
	protected virtual void SlapFadeOnComplete() {
		Dispose();				
	}	
	
	protected virtual void SlapBangOnUpdate(float value) {
		Sprite.size = originalSize * value;		
	}
	
	protected virtual void SlapBangOnComplete() {
		Sprite.size = originalSize;
	}	
	

	/// <summary>
	/// isDisposed makes repeated calls do nothing. Detaching from the parent removes the splat from
	/// the container at once, although Destroy only takes effect later; any exception is swallowed.
	/// </summary>
	private void Dispose() {			
					
		try {
		
		if (isDisposed) {			
			return;
		}
		
		isDisposed = true;
		
		transform.parent = null;
		
		Destroy(gameObject);
				
		} catch (Exception) {}
		
	}
	
		
}
