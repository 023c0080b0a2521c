using UnityEngine;

public class NewLine : MonoBehaviour {

	public TextMesh textMesh;
	

	// Use this for initialization
	void Start () {
		
		// Turns literal backslash-n sequences into real line breaks and swaps the fixed price text
		// for the price from SceneReferences, when that instance exists.
		if( textMesh != null && textMesh.text != null)
		{
			textMesh.text = textMesh.text.Replace( "\\n", "\n" );
			if(SceneReferences.Instance != null)
			{
			textMesh.text = textMesh.text.Replace( "$1.99", SceneReferences.Instance.getPrice() );
			}
		}
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
