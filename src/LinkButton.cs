/*
 * Builds a market details URI from ApplicationName and opens it with Application.OpenURL; the
 * context overload ignores its argument.
 */
using UnityEngine;
using System;

public class LinkButton : MonoBehaviour, IActionListener
{
	// PREFAB
	public string ApplicationName;

	void Start ()
	{	
	}

	void Update ()
	{
	}

	public void Action ()
	{
		string marketURI = string.Format ("market://details?id={0}", ApplicationName);
		
		Application.OpenURL (marketURI);
	}

	public void Action (object context)
	{
		Action ();	
	}
}
