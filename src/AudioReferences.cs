using UnityEngine;

/// <summary>
/// The clips the game plays: level music by level index, endless and danger music, and the
/// default insect and menu sounds.
/// </summary>
public class AudioReferences : MonoBehaviour {

	public AudioClip[] Levels;
	public AudioClip Endless;
	public AudioClip Danger;
	public AudioClip DefaultFriendlyFlySound;
	public AudioClip DefaultMosquitoFlySound;
	public AudioClip DefaultSlapSound;
	public AudioClip DefaultBackSound;
}
