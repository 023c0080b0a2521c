/*
 * Placed in each level, it reports its LevelRoot and Camera to the matching GameScreen on Start,
 * which completes that screen's load, and it relays iTween slide callbacks to the delegates
 * ScreenManager sets.
 */
using UnityEngine;

public class BootStrap : MonoBehaviour
{
    public GameObject LevelRoot;
    public Camera Camera;

    public System.Action<float> SlideOnUpdateDelegate { get; set; }

    public System.Action SlideOnCompleteDelegate { get; set; }

    public void Awake()
    {
    }

    public void Start()
    {
        GameScreen.Get(LevelName).LoadComplete(this);
    }

    private string LevelName
    {
        // E.g. a GameObject named "GamePlay BootStrap" gives "GamePlay", which GameScreen.Get
        // matches case-insensitively to the GamePlay property.
        get { return gameObject.name.Replace("BootStrap", string.Empty).Trim(); }
    }

    public void SlideOnUpdate(float value)
    {
        if (SlideOnUpdateDelegate != null)
            SlideOnUpdateDelegate(value);
    }

    public void SlideOnComplete()
    {
        if (SlideOnCompleteDelegate != null)
            SlideOnCompleteDelegate();
        // Only the per-frame delegate is cleared here; StartTransition assigns both again before
        // each slide.
        SlideOnUpdateDelegate = null;
    }
}
