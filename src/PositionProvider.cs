using UnityEngine;

/// <summary>
/// Base for formation layouts mapping an index to an offset.
/// </summary>
public abstract class PositionProvider : MonoBehaviour
{
    public virtual Vector2 GetPosition(int index)
    {
        return new Vector2(0,0);
    }

    /// <summary>
    /// The default of zero positions means no formation slots.
    /// </summary>
    public virtual int GetTotalCount()
    {
        return 0;
    }

    public abstract void SetTotalCount(int count);

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
