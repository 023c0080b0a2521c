/*
 * Sound toggle: its single state is copied to the fly, UI and slap sound settings together, which
 * are then saved. The button is looked up in Start, so Action must run after that.
 */
using UnityEngine;

public class SoundButton : MonoBehaviour, IActionListener {
	
	private ToggleButtonBehaviour button;

	// Use this for initialization
	void Start () {
		button = GetComponent<ToggleButtonBehaviour>();				
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void Action() {
		
		SceneReferences.Instance.Settings.FlySound = button.State;	
		SceneReferences.Instance.Settings.UISound = button.State;
		SceneReferences.Instance.Settings.SlapSound = button.State;
		SceneReferences.Instance.Settings.Save();
		
	}
	
	public void Action (object context)
	{
		Action();
	}
}
