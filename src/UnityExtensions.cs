using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class UnityExtensions {

	public static void SetLocalPositionX (this Transform transform, float x) {
		Vector3 position = transform.localPosition;
		position.x = x;
		transform.localPosition = position;
	}

	public static void SetLocalPositionX (this Camera camera, float x) {
		camera.transform.SetLocalPositionX(x);
	}

	public static void SetLocalPositionY (this Camera camera, float y) {
		Vector3 position = camera.transform.localPosition;
		position.y = y;
		camera.transform.localPosition = position;
	}

	/// <summary>
	/// Calls the action for each component of type T on the object and on all its descendants,
	/// inactive ones too.
	/// </summary>
	public static void DoRecursively<T> (this GameObject gameObject, Action<T> action) where T : Component {
		foreach (T component in gameObject.GetComponents<T>()) {
			action(component);
		}
		foreach (Transform child in gameObject.transform) {
			child.gameObject.DoRecursively<T>(action);
		}
	}

	/// <summary>
	/// Records the active flag of the object and of each descendant by instance id, then sets them
	/// all to value.
	/// </summary>
	public static void SaveActiveRecursivelyAndSet (this GameObject gameObject, Dictionary<int, bool> saved, bool value) {
		List<GameObject> all = Hierarchy(gameObject);
		foreach (GameObject each in all) {
			saved[each.GetInstanceID()] = each.activeSelf;
		}
		foreach (GameObject each in all) {
			each.SetActive(value);
		}
	}

	/// <summary>
	/// Sets the object and each descendant back to its recorded flag, or to defaultValue when none
	/// was recorded.
	/// </summary>
	public static void RestoreActiveRecursively (this GameObject gameObject, Dictionary<int, bool> saved, bool defaultValue) {
		foreach (GameObject each in Hierarchy(gameObject)) {
			bool active;
			each.SetActive(saved.TryGetValue(each.GetInstanceID(), out active) ? active : defaultValue);
		}
	}

	/// <summary>
	/// Waits the seconds, then calls then(context); the caller starts it with StartCoroutine.
	/// </summary>
	public static IEnumerator WaitForSecondsThen (this MonoBehaviour behaviour, float seconds, Action<object> then, object context) {
		yield return new WaitForSeconds(seconds);
		then(context);
	}

	private static List<GameObject> Hierarchy (GameObject gameObject) {
		List<GameObject> all = new List<GameObject>();
		gameObject.DoRecursively<Transform>(t => all.Add(t.gameObject));
		return all;
	}
}
