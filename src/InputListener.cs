/*
 * Defines the callbacks that InputDispatcher calls on components attached to raycast-hit objects.
 * Each method is virtual with an empty body, so a subclass overrides only the gestures it handles,
 * and the rest do nothing. The dispatcher calls a method on every enabled listener of the hit
 * object in component order, so several listeners on one object all receive the same event.
 */
using UnityEngine;

public abstract class InputListener : MonoBehaviour
{
    /// <summary>
    /// Starts true, so a newly added listener receives events at once. Setting it to false makes
    /// GetListeners skip this component, although a hover-out can still arrive through the
    /// dispatcher's direct component lookup.
    /// </summary>
    private bool isInputEnabled = true;
	public bool IsInputEnabled { get { return isInputEnabled; } set { isInputEnabled = value; } }

    /// <summary>
    /// Hover in and out are not FingerGestures events; the dispatcher raises them only while finger
    /// 0 drags from one object to another.
    /// </summary>
    public virtual void OnFingerHoverIn(int fingerIndex, Vector2 fingerPos) { }
    public virtual void OnFingerHoverOut(int fingerIndex, Vector2 fingerPos) { }
    public virtual void OnFingerDown(int fingerIndex, Vector2 fingerPos) { }
    public virtual void OnFingerMoveBegin(int fingerIndex, Vector2 fingerPos) { }
    public virtual void OnFingerMove(int fingerIndex, Vector2 fingerPos) { }
    public virtual void OnFingerMoveEnd(int fingerIndex, Vector2 fingerPos) { }
    public virtual void OnFingerStationaryBegin(int fingerIndex, Vector2 fingerPos) { }
    public virtual void OnFingerStationary(int fingerIndex, Vector2 fingerPos, float elapsedTime) { }
    public virtual void OnFingerStationaryEnd(int fingerIndex, Vector2 fingerPos, float elapsedTime) { }
    /// <summary>
    /// Delivered to the object under the release point, which may not be the object that received
    /// OnFingerDown.
    /// </summary>
    public virtual void OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown) { }
    public virtual void OnFingerLongPress(int fingerIndex, Vector2 fingerPos) { }
    public virtual void OnFingerTap(int fingerIndex, Vector2 fingerPos, int tapCount) { }
    public virtual void OnFingerSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity) { }
    public virtual void OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos) { }
    public virtual void OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta) { }
    public virtual void OnFingerDragEnd(int fingerIndex, Vector2 fingerPos) { }
    public virtual void OnLongPress(Vector2 fingerPos) { }
    public virtual void OnTap(Vector2 fingerPos, int tapCount) { }
    public virtual void OnSwipe(Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity) { }
    public virtual void OnDragBegin(Vector2 fingerPos, Vector2 startPos) { }
    public virtual void OnDragMove(Vector2 fingerPos, Vector2 delta) { }
    public virtual void OnDragEnd(Vector2 fingerPos) { }
    public virtual void OnPinchBegin(Vector2 fingerPos1, Vector2 fingerPos2) { }
    public virtual void OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta) { }
    public virtual void OnPinchEnd(Vector2 fingerPos1, Vector2 fingerPos2) { }
    public virtual void OnRotationBegin(Vector2 fingerPos1, Vector2 fingerPos2) { }
    public virtual void OnRotationMove(Vector2 fingerPos1, Vector2 fingerPos2, float rotationAngleDelta) { }
    public virtual void OnRotationEnd(Vector2 fingerPos1, Vector2 fingerPos2, float totalRotationAngle) { }
    public virtual void OnTwoFingerLongPress(Vector2 fingerPos) { }
    public virtual void OnTwoFingerTap(Vector2 fingerPos, int tapCount) { }
    public virtual void OnTwoFingerSwipe(Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity) { }
    public virtual void OnTwoFingerDragBegin(Vector2 fingerPos, Vector2 startPos) { }
    public virtual void OnTwoFingerDragMove(Vector2 fingerPos, Vector2 delta) { }
    public virtual void OnTwoFingerDragEnd(Vector2 fingerPos) { }
}
