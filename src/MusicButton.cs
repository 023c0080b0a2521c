/*
 * Music toggle: copies the toggle's state into the settings. Turning it on starts the title menu
 * music if PlayMenuMusicOn is set; turning it off passes a null clip to PlayMusic. The settings
 * are then saved. The button is looked up in Start, so Action must run after that.
 */
using UnityEngine;

public class MusicButton : MonoBehaviour, IActionListener {
	
	private ToggleButtonBehaviour button;
	public bool PlayMenuMusicOn = true;

	// Use this for initialization
	void Start () {
		button = GetComponent<ToggleButtonBehaviour>();		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void Action() {
		
		SceneReferences.Instance.Settings.Music = button.State;
		
		if (button.State) {
			if (PlayMenuMusicOn) {
				AudioManager.PlayMusic(SceneReferences.Instance.TitleMenu.Music, true);
			}
		}
		else {
			AudioManager.PlayMusic(null, true);
		}
		
		SceneReferences.Instance.Settings.Save();
		
	}

	public void Action (object context)
	{
		Action();
	}
}
