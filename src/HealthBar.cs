using UnityEngine;

/// <summary>
/// The monkey's health: the fill sprite is as wide as the health percent of FullWidth.
/// </summary>
public class HealthBar : MonoBehaviour {

	public OTSprite Background;
	public OTSprite Fill;
	public float FullWidth = 200;

	private float percent;

	public float Percent {
		get { return percent; }
		set {
			percent = value;
			Fill.size = new Vector2(FullWidth * Mathf.Clamp(value, 0f, 100f) / 100f, Fill.size.y);
		}
	}
}
