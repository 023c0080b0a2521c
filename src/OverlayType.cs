/// <summary>
/// Names six overlay kinds: win, lose, pause, tutorial, unlock and mode.
/// </summary>
public enum OverlayType
{
    Win,
    Lose,
    Pause,
    Tutorial,
    Unlock, 
    Mode
}
