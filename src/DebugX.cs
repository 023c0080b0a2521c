/*
 * Hands the message unchanged to Debug.LogError, with no state of its own.
 */
using UnityEngine;

public static class DebugX {

	public static void LogError (object message) {
		Debug.LogError(message);
	}
}
