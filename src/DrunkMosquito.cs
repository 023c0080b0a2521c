using UnityEngine;

/// <summary>
/// The rotation tween callback does nothing.
/// </summary>
public class DrunkMosquito : MosquitoBase {
		
	// Use this for initialization	
	protected new void Start () {
		
		base.Start();
	
	}
	
	// Update is called once per frame
	protected new void Update () {
		
		if (PauseHelper.IsPaused) {
			return;
		}
		
		base.Update();
		
	}
	
	public void RotationOnUpdate(float value) {
	}
	
}
