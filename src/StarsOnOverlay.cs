using UnityEngine;

/// <summary>
/// Shows the first Value of its star objects and hides the rest.
/// </summary>
public class StarsOnOverlay : MonoBehaviour {

	public GameObject[] StarObjects;

	private int value;

	public int Value {
		get { return value; }
		set {
			this.value = value;
			for (int i = 0; i < StarObjects.Length; i++) {
				StarObjects[i].SetActiveRecursively(i < value);
			}
		}
	}
}
