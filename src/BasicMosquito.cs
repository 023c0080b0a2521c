using UnityEngine;

public class BasicMosquito : MosquitoBase {
	
	// Use this for initialization	
	protected new void Start () {
	
		base.Start();
		
	}
	
	// Update is called once per frame
	protected new void Update () {
		
		// Base logic is skipped entirely while the game is paused.
		if (PauseHelper.IsPaused) {
			return;
		}
		
		base.Update();
		
	}
	
}
