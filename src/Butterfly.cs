using UnityEngine;

public class Butterfly : FriendlyBase {	
	
	// Use this for initialization	
	protected new void Start () {
	
		base.Start();
		
		// The splat is drawn upright, with no rotation.
		this.splatRotation = 0f;
		
	}
	
	// Update is called once per frame
	protected new void Update () {
		
		base.Update();
		
	}
	
}
