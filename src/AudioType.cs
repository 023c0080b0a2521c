/// <summary>
/// Types for the different audio sources
/// </summary>
public enum AudioType {
    /// <summary>
    /// Source for background music
    /// </summary>
    Music, 
    /// <summary>
    /// Source for slap sound effect
    /// </summary>
	SlapSound, 
    /// <summary>
    /// Source for fly sound effect
    /// </summary>
    FlySound,
    /// <summary>
    /// Source for UI sounds effect
    /// </summary>
    UISound
    }
