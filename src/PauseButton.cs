using UnityEngine;

public class PauseButton : MonoBehaviour, IActionListener {
		
	// Use this for initialization
	void Start () {		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Defers to tryPause, which decides whether pausing is allowed.
	/// </summary>
	public void Action() {
		SceneReferences.Instance.tryPause();
	}
	
	public void Action (object context) {
		Action();
	}
}
