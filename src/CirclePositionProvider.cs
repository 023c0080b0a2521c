using UnityEngine;

public class CirclePositionProvider : PositionProvider
{
    public int Count = 3;
    public int Radius = 120;
    public bool Center = true;

    /// <summary>
    /// With Center the last index sits at the origin and the rest share the ring; indices past a
    /// ring go to a larger ring.
    /// </summary>
    public override Vector2 GetPosition(int index)
    {
        int ringCount = Count;
        if (Center)
        {
            if (index == Count - 1)
            {
                return new Vector2(0,0);
            }
            ringCount--;
        }
        var angle = 2*Mathf.PI / ringCount * index;
        // Integer division: index 0..ringCount-1 gives shift 1, the next ringCount give 2.
        var shift = index / ringCount + 1;
        return new Vector2(Mathf.Sin(angle),Mathf.Cos(angle)) * Radius * shift;
    }

    public override int GetTotalCount()
    {
        return Count;
    }

    public override void SetTotalCount(int count)
    {
        Count = count;
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
