/*
 * A fly behaviour that never moves: Position returns the current position and Speed reads as zero.
 */
using UnityEngine;

public class StillFlyBehaviourProvider : DefaultFlyBehaviourProvider 
{
    public override Vector2 Position
    {
        get
        {
            return positionProvider.Position;
        }
    }

    public override Vector2 Speed
    {
        get
        {
            return new Vector2(0,0);
        }
    }
}
