using UnityEngine;

/// <summary>
/// Defines any objects that drive the mosquito's movement.
/// </summary>
public interface IFlyBehaviourProvider
{
    /// <summary>
    /// Gets and sets the mosquitoe's speed.
    /// </summary>
    Vector2 Speed { get; set; }

    /// <summary>
    /// Gets the mosquitoe's position.
    /// </summary>
    Vector2 Position { get; }

    /// <summary>
    /// Initialises mosquitoe with data from wave.
    /// </summary>
    void Init(IPositionProvider positionProvider);

    /// <summary>
    /// Mosquitoes will follow while attached.
    /// </summary>
    void AttachToWave(IFlyBehaviourProvider leader, Vector2 offset);

    /// <summary>
    /// Will cause mosquito to lose any attachment, and go wild.
    /// </summary>
    void ReleaseFromWave();

    /// <summary>
    /// Adds new mosquito override
    /// </summary>
    void AddMosquitoOverride(MosquitoOverride @override);

    /// <summary>
    /// Applies limits to mosquito's behaviour (for specific mosquital classes)
    /// Called when mosquito receives an external provider of attack coordinates
    /// </summary>
    void ApplyWaveConstraints();

    /// <summary>
    /// Tells a mosquito to fly to a given place
    /// </summary>
    /// <param name="value">A percentage of completion</param>
    void AttackOnUpdate(float value, object context);

    /// <summary>
    /// Called when attack completes
    /// </summary>
    void AttackOnComplete();

    /// <summary>
    /// Called to let mosquito slowly fly away, no attack
    /// </summary>
    void CancelAttack();
    
    /// <summary>
    /// Copies values from one provider to another
    /// </summary>
    void CopyTo(IFlyBehaviourProvider other);
}
