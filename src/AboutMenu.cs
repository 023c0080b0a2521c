/*
 * About screen built on MenuBase. Activate turns the whole hierarchy on and pins the back button
 * near the left edge, DeActivate turns it off, and Back hides it, reopens the title menu and plays
 * that menu's audio as a UI sound.
 */
using UnityEngine;
using System;

public class AboutMenu : MenuBase, IActionListener
{
	// components on prefab
	public BackButton backButton;

	public GameObject androidApps;
	public GameObject topPortion;

	// internal
	protected void Awake ()
	{
		base.Awake ();
	}

	protected void Start ()
	{
		base.Start ();
	}


	protected void Update ()
	{
		base.Update ();
	}

	public void Action ()
	{
	}

	public void Action (object context)
	{
	}

	protected override void DeActivate ()
	{
		gameObject.SetActiveRecursively (false);
	}

	public override void Back ()
	{
		this.Hide ();
		SceneReferences.Instance.TitleMenu.Show (null);
		AudioManager.Play (SceneReferences.Instance.TitleMenu.audio, AudioType.UISound);
	}

	protected override void Activate ()
	{
		base.Activate ();
		
		gameObject.SetActiveRecursively (true);
		
		// Back button Div
		float backX = -Background.size.x * 0.5f + backButton.sprite.size.x;
		// The back button sits one sprite width in from the left background edge, e.g. a
		// background 960 wide and a sprite 80 wide give x = -480 + 80 = -400.
		backButton.transform.position = new Vector3 (backX, backButton.transform.position.y, backButton.transform.position.z);
	}
}
