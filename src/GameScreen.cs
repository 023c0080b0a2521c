/*
 * Each screen pairs a level scene with its state, and static properties hold one instance per
 * screen, created by reflection. Load brings the level in, additively or by a full reload, and
 * then waits for that level's BootStrap to call LoadComplete, which captures the root and camera
 * and runs the stored callback. ScreenManager drives Load, toggles IsActive and IsInputEnabled,
 * and keys its transitions by ToId. IsActive hides or restores the level hierarchy and remembers
 * each object's prior active flag.
 */
using Assets._Scripts.Infrastructure.Screen;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class GameScreen
{
    /// <summary>
    /// One-shot callback from the last Load, run and cleared in LoadComplete.
    /// </summary>
    private Action<GameScreen> loadComplete;
    public bool IsAsyncAvailable;

    /// <summary>
    /// Filled when the screen is deactivated and read when it is activated again, so objects that
    /// were inactive before stay inactive.
    /// </summary>
    private Dictionary<int, bool> saveActiveState = new Dictionary<int, bool>();
    private bool show;
    private bool isActive;

    public GameScreen()
    {
        IsInputEnabled = true;
    }

    /// <summary>
    /// Creates one instance for each public property of type GameScreen and assigns it with
    /// SetValue on a null target. Ids count up from 0 in the order reflection returns the
    /// properties. Without GameScreenMeta the level name is the property name; with it, a non-empty
    /// LevelName wins and IsOverlay and IsTest are copied.
    /// </summary>
    static GameScreen()
    {
        int gameScreenCount = 0;
        foreach (var gameScreen in typeof(GameScreen).GetProperties().Where(x => x.PropertyType == typeof(GameScreen)))
        {
            string levelName = gameScreen.Name;
            bool isOverlay = false;
            bool isTest = false;

            object[] attributes = gameScreen.GetCustomAttributes(typeof(GameScreenMetaAttribute), false);
            if (attributes.Length > 0)
            {
                var metaAttribute = (GameScreenMetaAttribute)attributes[0];
                if (!string.IsNullOrEmpty(metaAttribute.LevelName))
                    levelName = metaAttribute.LevelName;
                isOverlay = metaAttribute.IsOverlay;
                isTest = metaAttribute.IsTest;
            }

            gameScreen.SetValue(null, new GameScreen { Id = gameScreenCount++, LevelName = levelName, IsOverlay = isOverlay, IsLoaded = false, IsVisible = false, IsTest = isTest }, null);
        }
    }

    public static GameScreen Intro { get; private set; }
    public static GameScreen Start { get; private set;}
    public static GameScreen Options { get; private set; }
    public static GameScreen GamePlay { get; private set; }
    /// <summary>
    /// BidInput and LastTrick are overlays, so ScreenManager keeps the screen below them on the
    /// stack.
    /// </summary>
    [GameScreenMeta(IsOverlay=true)]
    public static GameScreen BidInput { get; private set; }
    public static GameScreen Score { get; private set; }
    [GameScreenMeta(IsOverlay=true)]
    public static GameScreen LastTrick { get; private set; }
    public static GameScreen Menu { get; private set; }

    public event Action<GameScreen, object> Showing;

    public int Id { get; private set; }
    public string LevelName { get; private set; }
    public bool IsOverlay { get; private set; }
    public bool IsLoaded { get; set; }
    public bool IsVisible { get; private set; }
    public bool IsTest { get; private set; }
    public Camera Camera { get; private set; }
    public GameObject LevelRoot { get; private set; }
    public BootStrap BootStrap { get; private set; }

    /// <summary>
    /// False saves each object's active flag under the level root and then deactivates them; true
    /// restores those flags. Setting either value needs LevelRoot, which exists only after
    /// LoadComplete.
    /// </summary>
    public bool IsActive
    {
        get { return isActive; }
        set
        {
            isActive = value;
            if (value)
                LevelRoot.RestoreActiveRecursively(saveActiveState, true);
            else
                LevelRoot.SaveActiveRecursivelyAndSet(saveActiveState, false);
        }
    }

    public void Load(bool show, bool reload = false)
    {
        Load(null, show, reload);
    }

    /// <summary>
    /// With reload the level is loaded through LoadLevel, replacing the loaded scenes; a screen not
    /// yet loaded is added with LoadLevelAdditive; an already loaded screen completes at once with
    /// its stored BootStrap. In the first two cases the level's BootStrap calls LoadComplete from
    /// its Start.
    /// </summary>
    public void Load(Action<GameScreen> loadComplete, bool show, bool reload = false)
    {
        this.show = show;
        this.loadComplete = loadComplete;
        if (reload)
            Application.LoadLevel(LevelName);
        else if (!IsLoaded)
            Application.LoadLevelAdditive(LevelName);
        else
            LoadComplete(BootStrap);
            
    }

    /// <summary>
    /// Input is switched off here on every load; ScreenManager turns it back on for the first
    /// screen and after each transition. The callback is cleared after running, so a later
    /// LoadComplete does not fire it again.
    /// </summary>
    public void LoadComplete(BootStrap bootStrap)
    {
        this.BootStrap = bootStrap;
        LevelRoot = this.BootStrap.LevelRoot;
        Camera = this.BootStrap.Camera;
        
        IsInputEnabled = false;
        IsLoaded = true;

        ScreenManager.Instance.ConditionalInitWithThisScreen(this);

        if (loadComplete != null)
        {
            loadComplete(this);
            loadComplete = null;
        }
    }

    /// <summary>
    /// Reads and writes the enabled flag of the camera's InputDispatcher; with no camera or no
    /// dispatcher, reads return false and writes are ignored.
    /// </summary>
    public bool IsInputEnabled
    {
        get
        {
            if (Camera == null || Camera.GetComponent<InputDispatcher>() == null)
                return false;
            return Camera.GetComponent<InputDispatcher>().enabled;
        }
        set
        {
            if (Camera == null || Camera.GetComponent<InputDispatcher>() == null)
                return;
            Camera.GetComponent<InputDispatcher>().enabled = value;
        }
    }

    /// <summary>
    /// Looks up a public static property by name, ignoring case, and returns null for an unknown
    /// name.
    /// </summary>
    public static GameScreen Get(string name)
    {
        var property = typeof(GameScreen).GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
        if(property == null) return null;
        return (property.GetValue(null, null) as GameScreen);
    }

    /// <summary>
    /// E.g. Id 3 moving to Id 7 gives 30007; keys stay distinct while target Ids are below 10000.
    /// </summary>
    public int ToId(GameScreen target)
    {
        return 10000*this.Id + target.Id;
    }

    /// <summary>
    /// Walks the level hierarchy and ORs a match flag, so the result is true if any visited
    /// transform is the given object's.
    /// </summary>
    public bool Contains(GameObject gameObject)
    {
        var result = false;
        var target = gameObject.transform;
        LevelRoot.DoRecursively<Transform>(t => result |= (t == target));
        return result;
    }

    public override string ToString()
    {
        return LevelName;
    }
}
