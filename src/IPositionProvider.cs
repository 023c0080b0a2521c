using UnityEngine;

/// <summary>
/// Provides any kind of data about position
/// </summary>
public interface IPositionProvider
{
    Vector2 Position { get; }

    /// <summary>
    /// When true, a mosquito is expected to skip a random start position.
    /// </summary>
    bool NoRandomStartPosition { get; }
}
