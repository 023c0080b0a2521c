using UnityEngine;

/// <summary>
/// Unknown is last, so Idle, the first member, is the default value rather than Unknown.
/// </summary>
public enum MonkeyState
{
    Idle,
    Happy,
    Bored,
    Swat,
    Scared,
    Tired,
    AlmostDead,
    Dead,
    Unknown
}
