/*
 * Refresh styles one button per holder from the combined stats and unlock settings: star count,
 * tint, text color, lock icon and the context passed to LevelMenu.Action. Holder i reads
 * LevelStatistics[i], so the statistics list must be at least as long as the holder array.
 */
using UnityEngine;

public class LevelButtons : MonoBehaviour
{
	public LevelButtonHolder[] LevelButtonHolders;

	public Color TextColor;
	public Color LockedTextColor;
	private Color normalColor;
	private Color lockedColor;

	// start
	void Start ()
	{
		Refresh ();
	}

	public void Refresh ()
	{
		normalColor = new Color (0.5f, 0.5f, 0.5f, 1f);
		lockedColor = new Color (0.125f, 0.125f, 0.125f, 1f);

		// Any one of UnlockAllLevels, EnableAllStages or AdsEnabled opens every level.
		bool allOpen = SceneReferences.Instance.Settings.UnlockAllLevels;
		allOpen |= SceneReferences.Instance.Settings.EnableAllStages;
		allOpen |= SceneReferences.Instance.Settings.AdsEnabled;

		int levelIndex = 0;
		foreach (LevelButtonHolder holder in LevelButtonHolders) {
			LevelStatistics stats = SceneReferences.Instance.Settings.GameStatsCombined.LevelStatistics [levelIndex];
			// A zero star count shows no text and hides the star; 3 stars shows "= 3".
			holder.AchivementTextMesh.text = stats.Win.Stars == 0 ? string.Empty : string.Format ("= {0}", stats.Win.Stars);
			holder.AchivementStar.active = stats.Win.Stars != 0;
			holder.Button.Context = levelIndex;
		
			// dispLocked only picks colors, while isUnlocked also needs allOpen unless this is
			// level 0. E.g. with allOpen false and UnlockLevelIndex 2, level 1 gets normal colors,
			// but because dispLockedInside is true its context becomes 777 and it stays enabled,
			// while level 0 keeps context 0.
			bool isUnlocked = levelIndex <= SceneReferences.Instance.Settings.GameStatsCombined.UnlockLevelIndex || SceneReferences.Instance.Settings.EnableAllStages;
			bool dispLocked = isUnlocked;
			isUnlocked &= allOpen || levelIndex == 0; // first level always playable
			bool dispLockedInside = !allOpen;
			
			if(holder.LockObject != null) {
				holder.LockObject.active = dispLockedInside;
			}
			
			holder.Button.GetComponent<OTSprite>().tintColor = dispLocked ? normalColor : lockedColor;
			holder.Button.Enabled = isUnlocked;
			if(dispLockedInside) {
				holder.Button.Context = levelIndex == 0 ? levelIndex : 777;
				holder.Button.Enabled = true;
			}
			Color textColor = dispLocked ? TextColor : LockedTextColor;
		
			holder.NameTextMesh.renderer.material.color = textColor;
			// Achievement text uses TextColor whatever the lock state.
			holder.AchivementTextMesh.renderer.material.color = TextColor;
		
			levelIndex++;
		}
	}

	void Update ()
	{
	}
}
