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

        // While paused, lastChecked is not advanced either. The first unpaused poll after a pause
        // therefore adds the paused time as well.
        if (!PauseHelper.IsPaused)  // 是的，如果处于暂停状态，那么 deltaTime 会一直为 0 ，如果修改了这个函数，那么 0.2s 暂停之后，1.2s 的等待则会直接中止
        {
            deltaTime += (Time.time - lastChecked);
            lastChecked = Time.time;
        }

        return new WaitForSeconds(resolution);
    }
}
