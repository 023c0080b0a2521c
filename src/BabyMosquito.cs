using UnityEngine;

public class BabyMosquito : MosquitoBase {
	
	public FloatRandomizedValue SpeedUpTime = new FloatRandomizedValue(1f, 2f);
	
	public iTween.EaseType SpeedUpEase = iTween.EaseType.easeOutCirc;
	

	// Use this for initialization	
	protected new void Start () {
		
		// Must be set before base.Start runs.
		isInWave = false;
		
		base.Start();
		
		// Multiplies the speed on every tween update, so the scaling compounds each frame rather
		// than setting one final factor.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.8, "to", 1d, "time", SpeedUpTime.Random(), "onupdate", "SpeedUpOnUpdate", "easetype", SpeedUpEase));
	}
	
	// Update is called once per frame
	protected new void Update () {
		
		if (PauseHelper.IsPaused) {
			return;
		}

		base.Update();						
		
	}
	
	public override bool NoRandomStartPosition {
		get {
			return true;
		}
	}
	
	private void SpeedUpOnUpdate(float value) {
		FlyBehaviourProvider.Speed *= value;
	}

}
