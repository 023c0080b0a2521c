using UnityEngine;

/// <summary>
/// Data-only component: holds a message, an overlay kind and two music clips for other code to
/// read.
/// </summary>
public class OverlayTypeInfo : MonoBehaviour
{

	public string Message;

	public OverlayType OverlayType;
	
	public AudioClip StartMusic;
	public AudioClip ContinuedMusic;
	 
	// Use this for initialization
	void Start () {		
					
	}
	
	// Update is called once per frame
	void Update () {

	}
}
