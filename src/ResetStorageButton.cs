using UnityEngine;

public class ResetStorageButton : MonoBehaviour, IActionListener {
			
	// Use this for initialization
	void Start () {		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Clears stored settings, reloads them, and saves straight away so the reloaded values
	/// persist.
	/// </summary>
	public void Action() {
		
		SceneReferences.Instance.Settings.Clear();
		SceneReferences.Instance.Settings = Settings.Load();		
		SceneReferences.Instance.Settings.Save();
		
	}
	
	public void Action (object context)
	{
		Action();
	}
}
