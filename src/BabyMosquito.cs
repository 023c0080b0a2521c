using UnityEngine;

public class BabyMosquito : MosquitoBase {
	
	public FloatRandomizedValue SpeedUpTime = new FloatRandomizedValue(1f, 2f);
	
	public iTween.EaseType SpeedUpEase = iTween.EaseType.easeOutCirc;
	

	// Use this for initialization	
	protected new void Start () {
		
		// Must be set before base.Start runs.
		isInWave = false;
		
		base.Start();
		
		// Each tween update swaps the factor last applied for the new one, so the speed starts at 0.8
		// of the parent's and eases up to all of it.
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
	
	float speedUpFactor = 1f;

	private void SpeedUpOnUpdate(float value) {
		FlyBehaviourProvider.Speed *= value / speedUpFactor;
		speedUpFactor = value;
	}

}
