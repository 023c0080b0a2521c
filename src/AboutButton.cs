/*
 * Shows the About menu, then hides the title menu; the context overload ignores its argument and
 * does the same.
 */
using UnityEngine;

public class AboutButton : MonoBehaviour, IActionListener
{

	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}

	public void Action ()
	{
		SceneReferences.Instance.AboutMenu.Show (null);
		SceneReferences.Instance.TitleMenu.Hide ();
	}

	public void Action (object context)
	{
		Action ();
	}
}
