/// <summary>
/// Accumulates per-run tallies. IncrementBy adds another instance's Stars, Count, Splat, Touch and
/// TimeSpent but leaves MaxStars untouched, while Clear zeroes every field, MaxStars included.
/// </summary>
public class Counters
{
    public int Stars;
    public int MaxStars;
    public int Count;
    public int Splat;
    public int Touch;
    public float TimeSpent;

	public void IncrementBy (Counters other)
    {
        Stars += other.Stars;
        Count += other.Count;
        Splat += other.Splat;
        Touch += other.Touch;
        TimeSpent += other.TimeSpent;
    }

    public void Clear()
    {
        MaxStars = 0;
        Stars = 0;
        Count = 0;
        Splat = 0;
        Touch = 0;
        TimeSpent = 0;
    }
}
