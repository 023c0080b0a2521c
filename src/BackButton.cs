/*
 * Sends either action overload to Back() on the assigned MenuBase, ignoring any context.
 */
using UnityEngine;

public class BackButton : MonoBehaviour, IActionListener
{
	// PREFABS
	public MenuBase MenuToBackground;
	public OTSprite sprite;

	void Start ()
	{	
	}

	void Update ()
	{
	}

	public void Action ()
	{
		MenuToBackground.Back ();	
	}

	public void Action (object context)
	{
		Action ();	
	}
}
