// Stand-in for the FingerGestures touch input library: the gesture events the game subscribes to.
// It is a plain working replacement: no touch screen is read here; the host reports a tap through
// Tap(), which raises finger down, finger up and tap at that screen point.
using System;
using UnityEngine;

public class FingerGestures
{
    public enum SwipeDirection
    {
        Right,
        Left,
        Up,
        Down
    }

    // Only the tap events are raised here (by Tap); the others are subscribed to but never raised.
#pragma warning disable 0067
    // One finger: finger index, finger position, and the gesture's own values.
    public static event Action<int, Vector2> OnFingerDown;
    public static event Action<int, Vector2> OnFingerStationaryBegin;
    public static event Action<int, Vector2, float> OnFingerStationary;
    public static event Action<int, Vector2, float> OnFingerStationaryEnd;
    public static event Action<int, Vector2> OnFingerMoveBegin;
    public static event Action<int, Vector2> OnFingerMove;
    public static event Action<int, Vector2> OnFingerMoveEnd;
    public static event Action<int, Vector2, float> OnFingerUp;
    public static event Action<int, Vector2> OnFingerLongPress;
    public static event Action<int, Vector2, int> OnFingerTap;
    public static event Action<int, Vector2, SwipeDirection, float> OnFingerSwipe;
    public static event Action<int, Vector2, Vector2> OnFingerDragBegin;
    public static event Action<int, Vector2, Vector2> OnFingerDragMove;
    public static event Action<int, Vector2> OnFingerDragEnd;

    // Any finger.
    public static event Action<Vector2> OnLongPress;
    public static event Action<Vector2, int> OnTap;
    public static event Action<Vector2, SwipeDirection, float> OnSwipe;
    public static event Action<Vector2, Vector2> OnDragBegin;
    public static event Action<Vector2, Vector2> OnDragMove;
    public static event Action<Vector2> OnDragEnd;

    // Two fingers.
    public static event Action<Vector2, Vector2> OnPinchBegin;
    public static event Action<Vector2, Vector2, float> OnPinchMove;
    public static event Action<Vector2, Vector2> OnPinchEnd;
    public static event Action<Vector2, Vector2> OnRotationBegin;
    public static event Action<Vector2, Vector2, float> OnRotationMove;
    public static event Action<Vector2, Vector2, float> OnRotationEnd;
    public static event Action<Vector2> OnTwoFingerLongPress;
    public static event Action<Vector2, int> OnTwoFingerTap;
    public static event Action<Vector2, SwipeDirection, float> OnTwoFingerSwipe;
    public static event Action<Vector2, Vector2> OnTwoFingerDragBegin;
    public static event Action<Vector2, Vector2> OnTwoFingerDragMove;
    public static event Action<Vector2> OnTwoFingerDragEnd;
#pragma warning restore 0067

    // Host side: a single tap of finger 0 at a screen point.
    public static void Tap(Vector2 screenPos)
    {
        if (OnFingerDown != null)
        {
            OnFingerDown(0, screenPos);
        }
        if (OnFingerUp != null)
        {
            OnFingerUp(0, screenPos, 0.1f);
        }
        if (OnFingerTap != null)
        {
            OnFingerTap(0, screenPos, 1);
        }
        if (OnTap != null)
        {
            OnTap(screenPos, 1);
        }
    }
}
