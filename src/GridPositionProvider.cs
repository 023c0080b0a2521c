/*
 * Lays out insects on a square grid centred on the origin, filling each row left to right;
 * SetTotalCount rounds the square root, so a count of 10 gives a 3×3 grid of 9.
 */
using UnityEngine;

public class GridPositionProvider : PositionProvider 
{
    public int CountOnOneSide = 3;
    public int DistanceBetweenInstects = 120;

    public override Vector2 GetPosition(int index)
    {
        var i = index / CountOnOneSide;
        var j = index % CountOnOneSide;

        // Integer half-span: 3 per side at 120 apart gives shift 120, so columns sit at -120, 0
        // and 120.
        var shift = (CountOnOneSide - 1) * DistanceBetweenInstects / 2;

        return new Vector2(j * DistanceBetweenInstects - shift,i * DistanceBetweenInstects - shift);
    }

    public override int GetTotalCount()
    {
        return CountOnOneSide * CountOnOneSide;
    }

    public override void SetTotalCount(int count)
    {
        CountOnOneSide = (int)Mathf.Round(Mathf.Sqrt(count));
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
