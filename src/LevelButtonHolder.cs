/*
 * Holds inspector references for one level button, its achievement text and star, name text,
 * button, textures and lock parts, which LevelButtons sets.
 */
using UnityEngine;

public class LevelButtonHolder : MonoBehaviour
{
	public TextMesh AchivementTextMesh;

	public GameObject AchivementStar;

	public TextMesh NameTextMesh;

	public SimpleButtonBehaviour Button;

	public Texture2D NormalTexture;

	public Texture2D LockedTexture;
	
	public GameObject LockObject;
	public SimpleButtonBehaviour LockButton;


	void Start ()
	{
	}

	void Update ()
	{
	}
}
