using UnityEngine;

/// <summary>
/// A wait that counts only unpaused time. Callers yield GetYieldInstruction() in a loop until it
/// returns null, which polls about every resolution seconds.
/// </summary>
public class PausableWaitForSeconds
{
    private float seconds;
    private float resolution;
    private float deltaTime;
    private float lastChecked;

	public PausableWaitForSeconds (float seconds, float resolution = 0.1f)
    {
        this.seconds = seconds;
        this.resolution = resolution;
        lastChecked = Time.time;
        deltaTime = 0f;
    }

    public YieldInstruction GetYieldInstruction()
    {
        // Strictly greater than, so the wait ends on the first poll after seconds have passed. It
        // overshoots by up to one resolution step.
        if (deltaTime > seconds)
        {
            return null;
        }

        // Time since the last poll counts only when not paused; lastChecked moves on every poll,
        // so time spent paused is never added later.
        if (!PauseHelper.IsPaused)
        {
            deltaTime += (Time.time - lastChecked);
        }
        lastChecked = Time.time;

        return new WaitForSeconds(resolution);
    }
}
