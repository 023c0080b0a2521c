using UnityEngine;

/// <summary>
/// A button: a finger released over it, while Enabled, calls the first IActionListener on its own
/// object, else on its closest parent that has one; Action() without a Context, else
/// Action(Context).
/// </summary>
public class SimpleButtonBehaviour : InputListener {

	public TextMesh Label;
	public bool Enabled = true;

	/// <summary>
	/// Set from code, so it is not serialized and a copy does not share it.
	/// </summary>
	private object context;
	public object Context { get { return context; } set { context = value; } }

	public override void OnFingerUp (int fingerIndex, Vector2 fingerPos, float timeHeldDown) {

		if (!Enabled) {
			return;
		}

		IActionListener listener = FindListener();
		if (listener == null) {
			return;
		}

		if (Context == null) {
			listener.Action();
		} else {
			listener.Action(Context);
		}
	}

	private IActionListener FindListener () {

		Transform current = transform;
		while (current != null) {
			foreach (MonoBehaviour behaviour in current.GetComponents<MonoBehaviour>()) {
				if (behaviour is IActionListener) {
					return (IActionListener)behaviour;
				}
			}
			current = current.parent;
		}
		return null;
	}
}
