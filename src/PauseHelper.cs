/// <summary>
/// Global pause flag; PausableWaitForSeconds stops accumulating elapsed time while it is set.
/// </summary>
public class PauseHelper
{
	public static bool IsPaused;
}
