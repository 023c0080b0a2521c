/*
 * Routes FingerGestures events to the InputListener components on whatever object lies under the
 * touch on the top screen. While enabled, it subscribes one private handler per gesture event.
 * Each handler raycasts from the top screen's camera at the event position, collects the enabled
 * listeners on the hit object and calls the same-named method on each. The position used is the
 * start position for swipes and drag begins, and the first finger's position for pinch and
 * rotation. Besides plain forwarding, it tracks the object under finger 0 in downGo, so dragging
 * across objects raises hover-in and hover-out calls.
 */
using System;
using System.Linq;
using Assets._Scripts.Infrastructure.Screen;
using UnityEngine;

public class InputDispatcher : MonoBehaviour
{
	/// <summary>
	/// Never read or written.
	/// </summary>
	private static int enabledCount;
	/// <summary>
	/// Incremented on every finger-down event, whether or not a listener was hit; nothing in this
	/// class resets or decrements it.
	/// </summary>
	public static int TouchCount = 0;

	/*
	 * All UI regions' tap operations are based on 3D collider and Physics.Raycast
	 * through the camera of the top screen.
	 */
	public static GameObject PickObject(Vector2 screenPos)
	{
		// Returns null before raycasting when there is no top screen or camera, because the
		// overload below dereferences topScreen.Camera without a check.
		GameScreen topScreen = ScreenManager.Instance.TopScreen;
		if (topScreen == null || topScreen.Camera == null)
		{
			return null;
		}

		RaycastHit hit;
		return PickObject(screenPos, out hit);
	}

	/// <summary>
	/// Physics.Raycast reports only the closest collider, so if that collider's object is inactive
	/// or not part of the top screen the result is null, even when an eligible object lies behind
	/// it; hit is still filled whenever anything was struck.
	/// </summary>
	public static GameObject PickObject(Vector2 screenPos, out RaycastHit hit)
	{
		GameScreen topScreen = ScreenManager.Instance.TopScreen;
		Ray ray = topScreen.Camera.ScreenPointToRay(screenPos);
		if (Physics.Raycast(ray, out hit) && hit.collider.gameObject.active && topScreen.Contains(hit.collider.gameObject))
		{
			return hit.collider.gameObject;
		}

		return null;
	}

	/// <summary>
	/// Subscribes all 32 handlers, and OnDisable removes the same set; a handler added here must
	/// also be removed there, or the events keep calling this component after it is disabled.
	/// downGo is reset so hover tracking from an earlier enabled period is not carried over.
	/// </summary>
	private void OnEnable()
	{
        downGo = null;

		FingerGestures.OnFingerDown += OnFingerDown;
        FingerGestures.OnFingerStationaryBegin += OnFingerStationaryBegin;
        FingerGestures.OnFingerStationary += OnFingerStationary;
        FingerGestures.OnFingerStationaryEnd += OnFingerStationaryEnd;
        FingerGestures.OnFingerMoveBegin += OnFingerMoveBegin;
		FingerGestures.OnFingerMove += OnFingerMove;
		FingerGestures.OnFingerMoveEnd += OnFingerMoveEnd;
		FingerGestures.OnFingerUp += OnFingerUp;
		FingerGestures.OnFingerLongPress += OnFingerLongPress;
		FingerGestures.OnFingerTap += OnFingerTap;
		FingerGestures.OnFingerSwipe += OnFingerSwipe;
		FingerGestures.OnFingerDragBegin += OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += OnFingerDragMove;
		FingerGestures.OnFingerDragEnd += OnFingerDragEnd;
		FingerGestures.OnLongPress += OnLongPress;
		FingerGestures.OnTap += OnTap;
		FingerGestures.OnSwipe += OnSwipe;
		FingerGestures.OnDragBegin += OnDragBegin;
		FingerGestures.OnDragMove += OnDragMove;
		FingerGestures.OnDragEnd += OnDragEnd;
		FingerGestures.OnPinchBegin += OnPinchBegin;
		FingerGestures.OnPinchMove += OnPinchMove;
		FingerGestures.OnPinchEnd += OnPinchEnd;
		FingerGestures.OnRotationBegin += OnRotationBegin;
		FingerGestures.OnRotationMove += OnRotationMove;
		FingerGestures.OnRotationEnd += OnRotationEnd;
		FingerGestures.OnTwoFingerLongPress += OnTwoFingerLongPress;
		FingerGestures.OnTwoFingerTap += OnTwoFingerTap;
		FingerGestures.OnTwoFingerSwipe += OnTwoFingerSwipe;
		FingerGestures.OnTwoFingerDragBegin += OnTwoFingerDragBegin;
		FingerGestures.OnTwoFingerDragMove += OnTwoFingerDragMove;
		FingerGestures.OnTwoFingerDragEnd += OnTwoFingerDragEnd;
    }

    /// <summary>
    /// Clears downGo without sending hover-out to its listeners.
    /// </summary>
    private void OnDisable()
    {
        downGo = null;
        FingerGestures.OnFingerDown -= OnFingerDown;
		FingerGestures.OnFingerStationaryBegin -= OnFingerStationaryBegin;
        FingerGestures.OnFingerStationary -= OnFingerStationary;
        FingerGestures.OnFingerStationaryEnd -= OnFingerStationaryEnd;
        FingerGestures.OnFingerMoveBegin -= OnFingerMoveBegin;
        FingerGestures.OnFingerMove -= OnFingerMove;
        FingerGestures.OnFingerMoveEnd -= OnFingerMoveEnd;
        FingerGestures.OnFingerUp -= OnFingerUp;
        FingerGestures.OnFingerLongPress -= OnFingerLongPress;
        FingerGestures.OnFingerTap -= OnFingerTap;
        FingerGestures.OnFingerSwipe -= OnFingerSwipe;
        FingerGestures.OnFingerDragBegin -= OnFingerDragBegin;
        FingerGestures.OnFingerDragMove -= OnFingerDragMove;
        FingerGestures.OnFingerDragEnd -= OnFingerDragEnd;
        FingerGestures.OnLongPress -= OnLongPress;
        FingerGestures.OnTap -= OnTap;
        FingerGestures.OnSwipe -= OnSwipe;
        FingerGestures.OnDragBegin -= OnDragBegin;
        FingerGestures.OnDragMove -= OnDragMove;
        FingerGestures.OnDragEnd -= OnDragEnd;
        FingerGestures.OnPinchBegin -= OnPinchBegin;
        FingerGestures.OnPinchMove -= OnPinchMove;
        FingerGestures.OnPinchEnd -= OnPinchEnd;
        FingerGestures.OnRotationBegin -= OnRotationBegin;
        FingerGestures.OnRotationMove -= OnRotationMove;
        FingerGestures.OnRotationEnd -= OnRotationEnd;
        FingerGestures.OnTwoFingerLongPress -= OnTwoFingerLongPress;
        FingerGestures.OnTwoFingerTap -= OnTwoFingerTap;
        FingerGestures.OnTwoFingerSwipe -= OnTwoFingerSwipe;
        FingerGestures.OnTwoFingerDragBegin -= OnTwoFingerDragBegin;
        FingerGestures.OnTwoFingerDragMove -= OnTwoFingerDragMove;
        FingerGestures.OnTwoFingerDragEnd -= OnTwoFingerDragEnd;
    }
    
    /// <summary>
    /// Object under finger 0 for hover tracking: set on finger down to the first listener's object,
    /// replaced during finger-0 drags, and cleared on finger up, on enable and disable, and
    /// whenever the drag leaves all listeners.
    /// </summary>
    private GameObject downGo; 
    /// <summary>
    /// Shared empty result, so callers can loop and test Length without null checks, and no array
    /// is allocated for each miss.
    /// </summary>
    private InputListener[] nullInputListener = new InputListener[0];

    /*
     * A picked object may hold several input listeners;
     * listeners whose input is disabled are filtered out.
     */
    private InputListener[] GetListeners(Vector2 fingerPos)
    {
        GameObject picked = PickObject(fingerPos);
        if (picked == null)
        {
            return nullInputListener;
        }

        InputListener[] listeners = picked.GetComponents<InputListener>();
        // Fast path: with one listener, the GetComponents array itself is returned and the LINQ
        // filter is skipped. Otherwise, for example, three listeners with the second disabled
        // yield a new two-element array in component order.
        if (listeners.Length == 1)
        {
            return listeners[0].IsInputEnabled ? listeners : nullInputListener;
        }

        return listeners.Where(il => il.IsInputEnabled).ToArray();
    }

	private void OnFingerDown(int fingerIndex, Vector2 fingerPos)
	{
        var listeners = GetListeners(fingerPos);
        // Counted before dispatch, regardless of whether anything was hit.
        InputDispatcher.TouchCount++;
        foreach (var listener in listeners) { listener.OnFingerDown(fingerIndex, fingerPos); }

        // downGo becomes the hit object only when a listener exists; on a miss it keeps its
        // previous value.
        if (listeners.Length > 0)
        {
            downGo = listeners[0].gameObject;
        }
	}

	private void OnFingerMoveBegin(int fingerIndex, Vector2 fingerPos)
	{
        var listeners = GetListeners(fingerPos);
		foreach (var listener in listeners) { listener.OnFingerMoveBegin(fingerIndex, fingerPos); }
	}

	private void OnFingerMove(int fingerIndex, Vector2 fingerPos)
	{
		var listeners = GetListeners(fingerPos);
        foreach (var listener in listeners) { listener.OnFingerMove(fingerIndex, fingerPos); }
	}

	private void OnFingerMoveEnd(int fingerIndex, Vector2 fingerPos)
	{
		var listeners = GetListeners(fingerPos);
        foreach (var listener in listeners) { listener.OnFingerMoveEnd(fingerIndex, fingerPos); }
	}

    private void OnFingerStationaryBegin(int fingerIndex, Vector2 fingerPos)
	{
		var listeners = GetListeners(fingerPos);
        foreach (var listener in listeners) { listener.OnFingerStationaryBegin(fingerIndex, fingerPos); }
	}

	/// <summary>
	/// Raised repeatedly while a finger rests; each call raycasts again, so a listener stops
	/// receiving these once its object is no longer under the finger.
	/// </summary>
	private void OnFingerStationary(int fingerIndex, Vector2 fingerPos, float elapsedTime)
	{
		var listeners = GetListeners(fingerPos);
        foreach (var listener in listeners) { listener.OnFingerStationary(fingerIndex, fingerPos, elapsedTime); }
	}

	private void OnFingerStationaryEnd(int fingerIndex, Vector2 fingerPos, float elapsedTime)
	{
		var listeners = GetListeners(fingerPos);
        foreach (var listener in listeners) { listener.OnFingerStationaryEnd(fingerIndex, fingerPos, elapsedTime); }
	}

	private void OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		var listeners = GetListeners(fingerPos);
        // Listeners are chosen at the release position, which can differ from where the finger
        // went down.
        foreach (var listener in listeners) { listener.OnFingerUp(fingerIndex, fingerPos, timeHeldDown); }
        // Cleared without a hover-out call, so the next finger down starts tracking afresh.
        downGo = null;
	}

	private void OnFingerLongPress(int fingerIndex, Vector2 fingerPos)
	{
		var listeners = GetListeners(fingerPos);
        foreach (var listener in listeners) { listener.OnFingerLongPress(fingerIndex, fingerPos); }
	}

	private void OnFingerTap(int fingerIndex, Vector2 fingerPos, int tapCount)
	{
		var listeners = GetListeners(fingerPos);
        foreach (var listener in listeners) { listener.OnFingerTap(fingerIndex, fingerPos, tapCount); }
	}

	private void OnFingerSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
	{
		// Swipes are routed by where they started, not by where they ended.
		var listeners = GetListeners(startPos);
        foreach (var listener in listeners) { listener.OnFingerSwipe(fingerIndex, startPos, direction, velocity); }
	}

	private void OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		// Drag begin goes to the object at the start position, while later drag moves and the drag
		// end use the current position, so they may reach different listeners.
		var listeners = GetListeners(startPos);
        foreach (var listener in listeners) { listener.OnFingerDragBegin(fingerIndex, fingerPos, startPos); }
	}

	private void OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
        // Any exception from picking or from a listener is caught and dropped, which ends
        // processing of this event; listeners after the throwing one are not called.
        try
        {
            var listeners = GetListeners(fingerPos);
            foreach (var listener in listeners)
            {
                listener.OnFingerDragMove(fingerIndex, fingerPos, delta);
            }

            // Only finger 0 drives hover tracking. For any other finger, or when finger 0 is over
            // no enabled listener, the tracked object (if any) gets hover-out and downGo is
            // cleared.
            if (fingerIndex != 0 || listeners.Length == 0) 
            {
                if (downGo != null)
                {
                    clearDownGoListeners(fingerIndex, fingerPos);
                }

                return;
            }

            GameObject picked = listeners[0].gameObject;
            // Still over the tracked object, so no hover calls are made. For example, a finger
            // down on A sets downGo to A, so a drag within A never sends HoverIn to A.
            if (picked == downGo)
            {
                return;
            }

            // Moving from A to B: A's listeners get HoverOut, B's enabled listeners get HoverIn,
            // and downGo becomes B; later dragging over empty space sends HoverOut to B.
            if (downGo != null)
            {
                clearDownGoListeners(fingerIndex, fingerPos);
            }

            foreach (InputListener listener in listeners) 
            {
                listener.OnFingerHoverIn(fingerIndex, fingerPos); 
            }

            downGo = picked;
        }
        catch { }
    }

    /// <summary>
    /// Sends HoverOut to every InputListener on downGo, including those whose input is disabled,
    /// because it reads the components directly rather than through GetListeners. The caller must
    /// ensure downGo is not null.
    /// </summary>
    void clearDownGoListeners(int fingerIndex, Vector2 fingerPos) 
    {
        var downReactors = downGo.GetComponents<InputListener>();
        foreach (InputListener listener in downReactors)
        {
            listener.OnFingerHoverOut(fingerIndex, fingerPos);
        }
        downGo = null;
    }

	private void OnFingerDragEnd(int fingerIndex, Vector2 fingerPos)
	{
		var listeners = GetListeners(fingerPos);
        foreach (var listener in listeners) { listener.OnFingerDragEnd(fingerIndex, fingerPos); }
	}

	private void OnLongPress(Vector2 fingerPos)
	{
		var listeners = GetListeners(fingerPos);
        foreach (var listener in listeners) { listener.OnLongPress(fingerPos); }
	}

	private void OnTap(Vector2 fingerPos, int tapCount)
	{
		var listeners = GetListeners(fingerPos);
        foreach (var listener in listeners) { listener.OnTap(fingerPos, tapCount); }
	}

	private void OnSwipe(Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
	{
		var listeners = GetListeners(startPos);
        foreach (var listener in listeners) { listener.OnSwipe(startPos, direction, velocity); }
	}

	private void OnDragBegin(Vector2 fingerPos, Vector2 startPos)
	{
		var listeners = GetListeners(startPos);
        foreach (var listener in listeners) { listener.OnDragBegin(fingerPos, startPos); }
	}

	private void OnDragMove(Vector2 fingerPos, Vector2 delta)
	{
		var listeners = GetListeners(fingerPos);
        foreach (var listener in listeners) { listener.OnDragMove(fingerPos, delta); }
	}

	private void OnDragEnd(Vector2 fingerPos)
	{
		var listeners = GetListeners(fingerPos);
        foreach (var listener in listeners) { listener.OnDragEnd(fingerPos); }
	}

	private void OnPinchBegin(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		// Pinch events are routed by the first finger's position only; an object under the second
		// finger alone receives nothing.
		var listeners = GetListeners(fingerPos1);
        foreach (var listener in listeners) { listener.OnPinchBegin(fingerPos1, fingerPos2); }
	}

	private void OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
	{
		var listeners = GetListeners(fingerPos1);
        foreach (var listener in listeners) { listener.OnPinchMove(fingerPos1, fingerPos2, delta); }
	}

	private void OnPinchEnd(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		var listeners = GetListeners(fingerPos1);
        foreach (var listener in listeners) { listener.OnPinchEnd(fingerPos1, fingerPos2); }
	}

	private void OnRotationBegin(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		// Rotation follows the same rule as pinch: only the object under the first finger is
		// notified.
		var listeners = GetListeners(fingerPos1);
        foreach (var listener in listeners) { listener.OnRotationBegin(fingerPos1, fingerPos2); }
	}

	private void OnRotationMove(Vector2 fingerPos1, Vector2 fingerPos2, float rotationAngleDelta)
	{
		var listeners = GetListeners(fingerPos1);
        foreach (var listener in listeners) { listener.OnRotationMove(fingerPos1, fingerPos2, rotationAngleDelta); }
	}

	private void OnRotationEnd(Vector2 fingerPos1, Vector2 fingerPos2, float totalRotationAngle)
	{
		var listeners = GetListeners(fingerPos1);
        foreach (var listener in listeners) { listener.OnRotationEnd(fingerPos1, fingerPos2, totalRotationAngle); }
	}

	private void OnTwoFingerLongPress(Vector2 fingerPos)
	{
		// Two-finger gestures are routed by the single position FingerGestures supplies for the
		// pair.
		var listeners = GetListeners(fingerPos);
        foreach (var listener in listeners) { listener.OnTwoFingerLongPress(fingerPos); }
	}

	private void OnTwoFingerTap(Vector2 fingerPos, int tapCount)
	{
		var listeners = GetListeners(fingerPos);
        foreach (var listener in listeners) { listener.OnTwoFingerTap(fingerPos, tapCount); }
	}

	private void OnTwoFingerSwipe(Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
	{
		var listeners = GetListeners(startPos);
        foreach (var listener in listeners) { listener.OnTwoFingerSwipe(startPos, direction, velocity); }
	}

	private void OnTwoFingerDragBegin(Vector2 fingerPos, Vector2 startPos)
	{
		var listeners = GetListeners(startPos);
        foreach (var listener in listeners) { listener.OnTwoFingerDragBegin(fingerPos, startPos); }
	}

	private void OnTwoFingerDragMove(Vector2 fingerPos, Vector2 delta)
	{
		var listeners = GetListeners(fingerPos);
        foreach (var listener in listeners) { listener.OnTwoFingerDragMove(fingerPos, delta); }
	}

	private void OnTwoFingerDragEnd(Vector2 fingerPos)
	{
		var listeners = GetListeners(fingerPos);
        foreach (var listener in listeners) { listener.OnTwoFingerDragEnd(fingerPos); }
	}
}
