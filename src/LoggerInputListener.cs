/*
 * A concrete InputListener that overrides every gesture callback except the two hover ones, each
 * with an empty body. When it is attached to a collider on the top screen, the dispatcher selects
 * and calls it like any other listener, and the calls have no effect. The hover callbacks fall
 * through to the base class, which also does nothing.
 */
using UnityEngine;

public class LoggerInputListener : InputListener
{
    /// <summary>
    /// Auto-property with no checks, so it can hold any object or null.
    /// </summary>
    public object Target { get; set; }
	/// <summary>
	/// Reached only while IsInputEnabled is true and the collider under the touch belongs to this
	/// component's object.
	/// </summary>
	public override void OnFingerDown(int fingerIndex, Vector2 fingerPos)
	{
	}

	public override void OnFingerMoveBegin(int fingerIndex, Vector2 fingerPos)
	{
	}

	public override void OnFingerMove(int fingerIndex, Vector2 fingerPos)
	{
	}

	public override void OnFingerMoveEnd(int fingerIndex, Vector2 fingerPos)
	{
	}

	public override void OnFingerStationaryBegin(int fingerIndex, Vector2 fingerPos)
	{
	}

	public override void OnFingerStationary(int fingerIndex, Vector2 fingerPos, float elapsedTime)
	{
	}

	public override void OnFingerStationaryEnd(int fingerIndex, Vector2 fingerPos, float elapsedTime)
	{
	}

	public override void OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
	}

	public override void OnFingerLongPress(int fingerIndex, Vector2 fingerPos)
	{
	}

	public override void OnFingerTap(int fingerIndex, Vector2 fingerPos, int tapCount)
	{
	}

	/// <summary>
	/// Dispatched by the swipe's start position, so this object must be under the point where the
	/// swipe began.
	/// </summary>
	public override void OnFingerSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
	{
	}

	public override void OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
	}

	/// <summary>
	/// Called before the dispatcher updates hover tracking for the same event.
	/// </summary>
	public override void OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
	}

	public override void OnFingerDragEnd(int fingerIndex, Vector2 fingerPos)
	{
	}

    public override void OnLongPress(Vector2 fingerPos)
	{
	}

	public override void OnTap(Vector2 fingerPos, int tapCount)
	{
	}

	public override void OnSwipe(Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
	{
	}

	public override void OnDragBegin(Vector2 fingerPos, Vector2 startPos)
	{
	}

	public override void OnDragMove(Vector2 fingerPos, Vector2 delta)
	{
	}

	public override void OnDragEnd(Vector2 fingerPos)
	{
	}

	/// <summary>
	/// Pinch and rotation callbacks arrive only when the first finger is over this object.
	/// </summary>
	public override void OnPinchBegin(Vector2 fingerPos1, Vector2 fingerPos2)
	{
	}

	public override void OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
	{
	}

	public override void OnPinchEnd(Vector2 fingerPos1, Vector2 fingerPos2)
	{
	}

	public override void OnRotationBegin(Vector2 fingerPos1, Vector2 fingerPos2)
	{
	}

	public override void OnRotationMove(Vector2 fingerPos1, Vector2 fingerPos2, float rotationAngleDelta)
	{
	}

	public override void OnRotationEnd(Vector2 fingerPos1, Vector2 fingerPos2, float totalRotationAngle)
	{
	}

	public override void OnTwoFingerLongPress(Vector2 fingerPos)
	{
	}

	public override void OnTwoFingerTap(Vector2 fingerPos, int tapCount)
	{
	}

	public override void OnTwoFingerSwipe(Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
	{
	}

	public override void OnTwoFingerDragBegin(Vector2 fingerPos, Vector2 startPos)
	{
	}

	public override void OnTwoFingerDragMove(Vector2 fingerPos, Vector2 delta)
	{
	}

	public override void OnTwoFingerDragEnd(Vector2 fingerPos)
	{
	}
}
