using UnityEngine;

/// <summary>
/// A button with an on/off State: a press flips it before the listener runs. The sprite shows it,
/// white when on and gray when off.
/// </summary>
public class ToggleButtonBehaviour : SimpleButtonBehaviour {

	private bool state;

	public bool State {
		get { return state; }
		set {
			state = value;
			GetComponent<OTSprite>().tintColor = state ? Color.white : Color.gray;
		}
	}

	public override void OnFingerUp (int fingerIndex, Vector2 fingerPos, float timeHeldDown) {

		if (Enabled) {
			State = !State;
		}

		base.OnFingerUp(fingerIndex, fingerPos, timeHeldDown);
	}
}
