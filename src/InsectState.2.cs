using UnityEngine;

/// <summary>
/// Order follows an insect's life from flying in to being swatted; the first member, Flying, is the
/// default value.
/// </summary>
public enum InsectState
{
    Flying,
    Attack,
    Feed,
    Full,
    Splat
}
