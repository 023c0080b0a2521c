using UnityEngine;

public class Timer : MonoBehaviour {
    TextMesh textMesh;
    float value;
    // Use this for initialization
    void Awake () {
        textMesh = GetComponent<TextMesh>();
    }
    
    // Update is called once per frame
    void Update () {
    }

	public float Value {
		get { return value; }
		// Stores the unrounded value; the label shows it rounded and padded to three digits, so
		// 7.6 shows "008".
		set { this.value = value; textMesh.text = string.Format("{0:000}",Mathf.RoundToInt(value));}
	}
    
    public void SetActive(bool value)
    {
        textMesh.gameObject.active = value;
        gameObject.active = value;
    }
}
