using UnityEngine;

/// <summary>
/// Adds nothing beyond FriendlyBase.
/// </summary>
public class Dragonfly : FriendlyBase {
	
	// Use this for initialization
	protected new void Start () {
	
		base.Start();
		
	}
	
	// Update is called once per frame
	protected new void Update () {
		
		base.Update();

	}
	
}
