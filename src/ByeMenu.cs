/*
 * Quits the application Delay seconds (one by default) after the menu starts, using a coroutine
 * started in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ByeMenu : MenuBase
{
	public float Delay = 1.0f;

	//
	// INTERNAL
	//

	// start
	protected void Awake ()
	{
		base.Awake ();
	}

	protected void Start ()
	{
		base.Start ();
		StartCoroutine (EndApplication ());
	}

	IEnumerator EndApplication ()
	{
		yield return new WaitForSeconds (Delay);
		Application.Quit ();
	}

	protected void Update ()
	{
		base.Update ();
	}
}
