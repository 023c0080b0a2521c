using System;
using UnityEngine;

/// <summary>
/// The one overlay for pause, win, lose, tutorial and unlock. Each of its buttons carries its number
/// as context and reports here; the press hides the overlay and hands that number to the callback
/// given to Show.
/// </summary>
public class Overlay : MonoBehaviour, IActionListener {

	public OverlayTypeInfo[] Parts;
	public TextMesh MessageText;
	public StarsOnOverlay Stars;
	public GameObject[] TutorialPages;
	public TextMesh LevelText;
	public GameObject UnlockFailedText;

	private Action<object> onClose;
	private OverlayType type;
	private bool showUnlockFailed;

	/// <summary>
	/// Shows only the part for the type. The stars show on Win and Lose, the tutorial page on
	/// Tutorial, the level line when both level and stage are given, and the failure line on the
	/// first Unlock overlay after unlockFailed().
	/// </summary>
	public void Show (Action<object> onClose, OverlayType type, int? stars = null, int tutorialIndex = 0, int level = -1, int stage = -1) {

		this.onClose = onClose;
		this.type = type;

		gameObject.SetActiveRecursively(true);

		foreach (OverlayTypeInfo part in Parts) {
			bool isThisType = part.OverlayType == type;
			part.gameObject.SetActiveRecursively(isThisType);
			if (isThisType) {
				MessageText.text = part.Message;
			}
		}

		bool isWinLose = type == OverlayType.Win || type == OverlayType.Lose;
		Stars.gameObject.SetActiveRecursively(isWinLose);
		if (isWinLose) {
			Stars.Value = stars ?? 0;
		}

		for (int i = 0; i < TutorialPages.Length; i++) {
			TutorialPages[i].SetActiveRecursively(type == OverlayType.Tutorial && i == tutorialIndex);
		}

		bool showLevel = level >= 0 && stage >= 0;
		LevelText.gameObject.SetActiveRecursively(showLevel);
		if (showLevel) {
			// A level past the last one (the pause in endless mode passes 7) is the endless level.
			LevelText.text = level < SceneReferences.Instance.Levels.Length ? string.Format("Level {0}  Stage {1}", level + 1, stage + 1) : "Endless";
		}

		UnlockFailedText.SetActiveRecursively(type == OverlayType.Unlock && showUnlockFailed);
		if (type == OverlayType.Unlock) {
			showUnlockFailed = false;
		}
	}

	/// <summary>
	/// The callback is cleared before it runs, so a Show from inside it keeps its own callback.
	/// </summary>
	public void Hide (object context = null) {

		gameObject.SetActiveRecursively(false);

		Action<object> callback = onClose;
		onClose = null;
		if (callback != null) {
			callback(context);
		}
	}

	public bool isShown () {
		return gameObject.active;
	}

	public OverlayType getType () {
		return type;
	}

	/// <summary>
	/// Marks the next Unlock overlay to show the failure line.
	/// </summary>
	public void unlockFailed () {
		showUnlockFailed = true;
	}

	public void Action () {
		Hide(null);
	}

	public void Action (object context) {
		Hide(context);
	}
}
