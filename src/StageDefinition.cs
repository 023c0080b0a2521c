using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Wave list and timing for one stage.
/// </summary>
public class StageDefinition : MonoBehaviour {
    public GameType GameType;

    public List<WaveInStage> Waves;

    public MosquitoOverride GlobalOverride = new MosquitoOverride();

    public int GlobalRepeatCount = 1;

    public float TimeToStayLive = 20;

    public string Description = string.Empty;
    /// <summary>
    /// A value of -1 is the default for moveFrom.
    /// </summary>
    public int moveFrom = -1;

    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }
}
