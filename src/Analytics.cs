/*
 * Each Track method formats its arguments into one Debug.Log line that starts with "Analytics" and
 * the event name; nothing is stored, so the calls may come in any order.
 */
using UnityEngine;

/// <summary>
/// Writes each tracked event to the log; there is no analytics service.
/// </summary>
class Analytics : Singleton<Analytics> {

	public void TrackAppStartForRealTime () {
		Debug.Log("Analytics AppStart");
	}

	public void TrackVictoryHealth (int level, int stage, float health) {
		// string.Format gets no culture here, so float values such as health print with the
		// decimal mark of the current culture.
		Debug.Log(string.Format("Analytics VictoryHealth level={0} stage={1} health={2}", level, stage, health));
	}

	public void TrackVictoryTime (int level, int stage, float time) {
		Debug.Log(string.Format("Analytics VictoryTime level={0} stage={1} time={2}", level, stage, time));
	}

	public void TrackDefeatRemainingCount (int level, int stage, int remaining) {
		Debug.Log(string.Format("Analytics DefeatRemainingCount level={0} stage={1} remaining={2}", level, stage, remaining));
	}

	public void TrackDefeatTime (int level, int stage, float time) {
		Debug.Log(string.Format("Analytics DefeatTime level={0} stage={1} time={2}", level, stage, time));
	}

	public void TrackNoWinNoLossRemainingCount (int level, int stage, int remaining) {
		Debug.Log(string.Format("Analytics NoWinNoLossRemainingCount level={0} stage={1} remaining={2}", level, stage, remaining));
	}
}
