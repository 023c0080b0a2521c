using UnityEngine;

/// <summary>
/// Level layout: stage list, background and the monkey position, 100 units below centre by default.
/// </summary>
public class LevelDefinition : MonoBehaviour
{
    public StageInLevel[] Stages;

    public Texture2D Background;
    public string BackgroundName;
    public Vector2 MonkeyPosition = new Vector2(0,-100);

    // Use this for initialization
    void Start () {
    }
    
    // Update is called once per frame
    void Update () {
    
    }
}
