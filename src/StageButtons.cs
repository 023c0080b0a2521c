/*
 * Fills the stage buttons for the level currently selected in the parent StageMenu. Holders are
 * handled in order, and for each one Refresh sets the stage number, the button context, the stored
 * star count, the level's background and colours, and enables the button only if the stage is
 * unlocked. Refresh reads the parent's CurrentLevelIndex, so that index must be set first.
 */
using UnityEngine;

public class StageButtons : MonoBehaviour {
	
	public StageButtonHolder[] StageButtonHolders;
	
	public Texture2D[] ButtonBackgrounds;
	
	public Color[] TextColors;
	public Color[] LockedTextColors;
	
	private Color normalColor;
	private Color lockedColor;
		
	// Use this for initialization
	void Start () {
	
		Refresh();
	
	}

	public void Refresh() {
		
		int stageIndex = 0;
				
		normalColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		lockedColor = new Color(0.25f, 0.25f, 0.25f, 1f);
		
		int levelIndex = transform.parent.GetComponent<StageMenu>().CurrentLevelIndex;

		foreach (StageButtonHolder holder in StageButtonHolders) {
					
			// Holders map to stages by array position, so the level's statistics need at least as
			// many stages as there are holders.
			StageStatistics stageStatistics = SceneReferences.Instance.Settings.GameStatsCombined.LevelStatistics[levelIndex].StageStatistics[stageIndex];
					
			holder.AchivementTextMesh.text = string.Empty;
			
			if (holder.AchivementStars != null) {			
				holder.AchivementStars.Value = stageStatistics.Win.MaxStars;
			}
			
			// The label shows a one-based number, while the context carries the zero-based stage
			// index.
			holder.Button.Label.text = (stageIndex+1).ToString();			
			holder.Button.Context = stageIndex;
			
			
			// For example, with unlock level 1 and unlock stage 2, level 1 opens stages 0 to 2,
			// every stage of level 0 is open, and level 2 is locked unless EnableAllStages is set.
			bool stageUnlocked =
					levelIndex <= SceneReferences.Instance.Settings.GameStatsCombined.UnlockLevelIndex
					&& stageIndex <= SceneReferences.Instance.Settings.GameStatsCombined.UnlockStageIndex
				|| levelIndex < SceneReferences.Instance.Settings.GameStatsCombined.UnlockLevelIndex
				|| SceneReferences.Instance.Settings.EnableAllStages;
		
			holder.Button.GetComponent<OTSprite>().image = this.ButtonBackgrounds[levelIndex];
			holder.Button.GetComponent<OTSprite>().tintColor = stageUnlocked ? normalColor : lockedColor;
			
			
			Color textColor =  stageUnlocked ? TextColors[levelIndex] : LockedTextColors[levelIndex];
			holder.Button.Label.renderer.material.color = textColor;
			holder.AchivementTextMesh.renderer.material.color = TextColors[levelIndex];				
			
			holder.Button.Enabled = stageUnlocked;
			
			
			stageIndex++;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
