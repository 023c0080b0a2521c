/*
 * Butterfly shown on the friendly bar. It is display-only: its sprite plays each state's animation
 * once, and input, positioning, disposal, value decrement and sounds are all overridden to do
 * nothing.
 */
using UnityEngine;

public class ButterflyOnFriendlyBar : Butterfly {

	// Use this for initialization	
	void Start () {
	
		base.Start();
		
		this.splatRotation = 0f;
		
		Sprite.looping = false;
		
	}
	
	// Update is called once per frame
	void Update () {
		
		base.Update();
		
		// This is set again every frame after base.Update, so looping stays off whatever the base
		// did.
		Sprite.looping = false;
		
	}
	
	
	public override void Dispose() {
	}
	
	protected override void SetState(InsectState value) {
				
		base.SetState(value);
						
		// Each state change plays the sprite again so the new one-shot animation runs.
		Sprite.Play();
		
	}
	
	protected override void InitPosition() {
	}
	
	public override void OnFingerUp (int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
	}
	
	public override void OnFingerDown (int fingerIndex, Vector2 fingerPos)
	{
	}
	
	protected override void DecrementValue ()
	{
	}
	
	protected override void PlaySound (InsectState state)
	{
	}
}
