using UnityEngine;

public class URLButton : MonoBehaviour, IActionListener {
	
	public string URL;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Opens the URL exactly as set in the inspector.
	/// </summary>
	public void Action() {
		Application.OpenURL(URL);
	}
	
	public void Action (object context) {
		Action();
	}
}
