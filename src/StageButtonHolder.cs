using UnityEngine;

/// <summary>
/// Holds the references for one stage button; has no behaviour of its own.
/// </summary>
public class StageButtonHolder : MonoBehaviour {

	public TextMesh AchivementTextMesh;
	public StarsOnOverlay AchivementStars;
	
	public SimpleButtonBehaviour Button;
	
	public Texture2D NormalTexture;
	
	public Texture2D LockedTexture;
	
	// Use this for initialization
	void Start () {		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
