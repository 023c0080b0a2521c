/*
 * Each action flips the EnableAllStages setting and rewrites the label on this object's
 * SimpleButtonBehaviour to show the new value; Start sets the label once so it matches the stored
 * setting.
 */
using UnityEngine;

public class EnableAllLevels : MonoBehaviour, IActionListener
{
	// start
	void Start ()
	{
		RefreshLabel ();
	}

	void Update ()
	{
	}

	public void Action ()
	{
		SceneReferences.Instance.Settings.EnableAllStages = !SceneReferences.Instance.Settings.EnableAllStages;
		RefreshLabel ();
	}

	private void RefreshLabel() {
		this.GetComponent<SimpleButtonBehaviour> ().Label.text = SceneReferences.Instance.Settings.EnableAllStages ? "Enable All Stages is True" : "Enable All Stages is False";
	}



	public void Action (object context)
	{
		Action ();
	}
}
