/// <summary>
/// Defines callable methods for button events
/// </summary>
public interface IActionListener
{
    /// <summary>
    /// Called when button is pressed.
    /// </summary>
    void Action();

    /// <summary>
    /// Called when released.
    /// </summary>
    void Action(object context);
}
