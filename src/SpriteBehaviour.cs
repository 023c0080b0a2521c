/*
 * Caches the OTSprite on this GameObject in Awake and exposes it as Sprite; init looks the
 * component up only while none is cached and logs an error if it is missing.
 */
using UnityEngine;

public class SpriteBehaviour : MonoBehaviour
{
	private OTSprite sprite;


	// Use this for initialization
	public void Awake ()
	{
		init ();
	}

	public void init() {
		if (sprite == null) {
			sprite = gameObject.GetComponent<OTSprite> ();
		}		
		if (sprite == null) {
			DebugX.LogError(string.Format("Can not get Sprite behaviour for {0}.",name));
		}
	}
	
	public void Start ()
	{
	}
	public void Update ()
	{
	}
	public OTSprite Sprite {
		get {
			return sprite;
		}
	}
}
