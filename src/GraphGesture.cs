/*
 * Recognizes tap, double tap, pan, pinch zoom, long press, split and merge gestures for the
 * container on the same object, and forwards them to GraphContainer or GraphScreen. Pointer events
 * record up to two touches in touchIds. Update watches them each frame to choose between zooming,
 * panning and long-press handling, while OnPointerUp classifies taps and finishes long presses
 * once the last finger lifts. A static lock shared by every instance lets only the container that
 * got the first touch, identified by sibling index, handle events until all its touches end.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GraphGesture: UIBehaviour, IPointerDownHandler, IPointerUpHandler
{
    #region fields
    // touch count
    private int touchCount;
    // timestamps
    private float pressTime; // press down timestamp
    private float zoomDistance; // zoom distance
    private float prevTapTime; // previous tap
    // displacement
    private Vector2 pressPosition = Vector2.zero; // press down position (screen coords)
    // gesture state
    private bool isPanning;
    private bool isSplitting;
    private bool isLongPressed;
    private bool isTriggered;
    private bool dting;
    // thresholds
    private readonly float DRAG_THRESHOLD = 100; // square screen px
    private readonly float LONGPRESS_THRESHOLD = 0.5f; // seconds
    private readonly float TAP_THRESHOLD = 0.2f; // seconds
    private readonly float DOUBLETAP_THRESHOLD = 0.2f; // seconds
    // touches pool management
    private int[] touchIds = new int[]{-1,-1};
    
    #endregion
    
    #region interface implementation
    // ctrl lock
    private static int ctrlLock = -1;
    
    public void OnPointerDown(PointerEventData e)
    {
        if (ctrlLock == -1)
        {
            ctrlLock = transform.GetSiblingIndex();
        } else if (ctrlLock != transform.GetSiblingIndex()) {
            return;
        }
        
        // A third simultaneous touch is ignored.
        if (touchCount == 2)
        {
            return;
        }
        touchIds[touchCount++] = e.pointerId;
        
        switch (touchCount)
        {
            case 1:
                pressTime = Time.realtimeSinceStartup;
                pressPosition = e.position;
                break;
            case 2:
                // Squared finger distance at the start of a pinch; Update treats it as the
                // previous frame's distance.
                zoomDistance = (getTouch(touchIds[0]).position - e.position).sqrMagnitude;
                break;
        }
    }
    
    public void OnPointerUp(PointerEventData e)
    {
        if (ctrlLock != transform.GetSiblingIndex()) {
            return;
        }
        int i = System.Array.IndexOf(touchIds, e.pointerId);
        if (i < 0)
        {
            return;
        }
        // Lifting the first finger shifts the second into slot 0. For ids [3,5] with 3 lifted, the
        // array becomes [5,5] and then [5,-1].
        if (i == 0)
            touchIds[0] = touchIds[1];
        touchIds[--touchCount] = -1;
        
        if (touchCount>0)
        {
            return;
        }
        ctrlLock = -1;
        
        var t = Time.realtimeSinceStartup;
        
        // A pending tap plus a second release within DOUBLETAP_THRESHOLD makes a double tap. The
        // pending tap is cleared in both cases.
        if (prevTapTime > 0)
        {
            if (t-prevTapTime <= DOUBLETAP_THRESHOLD)
            {
                GetComponent<GraphContainer>().onDoubleTap();
            }
            prevTapTime = 0;
        } else if (t - pressTime < TAP_THRESHOLD)
        {
            // A short press only records its release time. Update reports it as a single tap once
            // DOUBLETAP_THRESHOLD passes without a second one.
            if (prevTapTime == 0) prevTapTime = t;
        } else if (isLongPressed)
        {
            // A long press without split rights is handed to GraphScreen as a merge attempt. A
            // split that never passed the drag distance ends with onGraphSplit(false), which only
            // logs.
            if (!isSplitting)
            {
                GraphScreen.Instance.onGraphMerge(e, GetComponent<GraphContainer>());
            } else if (!isTriggered)
            {
                GetComponent<GraphContainer>().onGraphSplit(false);
            }
        }
        
        // Clearing all state here lets the next touch start a new gesture, including after a
        // triggered split.
        isPanning = isSplitting = isLongPressed = isTriggered = false;
    }
    #endregion
    
    #region update
    // Input.GetTouch takes a place in the list, touchIds holds finger ids
    private Touch getTouch(int id)
    {
        // Array.Find returns a default Touch, at position zero, when no finger matches.
        return System.Array.Find(Input.touches, t => t.fingerId == id);
    }
    
    private void Update()
    {
        // After a split fires, nothing is processed until OnPointerUp clears the flag.
        if (isTriggered)
        {
            return;
        }
        else if (touchCount == 0)
        {
            if (prevTapTime > 0 && Time.realtimeSinceStartup - prevTapTime > DOUBLETAP_THRESHOLD)
            {
                GetComponent<GraphContainer>().onTap();
                prevTapTime = 0;
            }
        }
        else if (touchCount > 1)
        {
            var d1 = (getTouch(touchIds[0]).position - getTouch(touchIds[1]).position).sqrMagnitude;
            // The factor is the previous distance over the current one: fingers moving from 100 to
            // 200 px apart give sqrt(10000/40000) = 0.5. Storing d1 makes each frame's factor
            // incremental.
            GraphScreen.Instance.onGraphZoom(Mathf.Sqrt(zoomDistance/d1));
            zoomDistance = d1;
        }
        else if (isLongPressed && touchIds[0] != -1)
        {
            if (isSplitting)
            {
                // Screen y grows upward, so this fires once the finger has dragged down by more
                // than half the container height. The assignment sets isTriggered as it passes
                // true.
                if ((pressPosition.y - getTouch(touchIds[0]).position.y) / (transform as RectTransform).rect.height > 0.5f)
                    GetComponent<GraphContainer>().onGraphSplit(isTriggered = true);
            }
        }
        else
        {
            if (isPanning && touchIds[0] != -1)
            {
                // The pan amount is this frame's horizontal finger movement as a fraction of the
                // container width.
                GraphScreen.Instance.onGraphPan(getTouch(touchIds[0]).deltaPosition.x/(transform as RectTransform).rect.width);
            }
            else if (touchIds[0] != -1)
            {
                bool isDragging = (getTouch(touchIds[0]).position - pressPosition).sqrMagnitude > DRAG_THRESHOLD;
                // Once a drag starts, panning takes over for the rest of the touch and long press
                // can no longer be reached.
                isPanning = isDragging;
                if (isDragging)
                    return;
                
                bool isLongPressing = Time.realtimeSinceStartup - pressTime > LONGPRESS_THRESHOLD;
                isLongPressed = isLongPressing;
                if (!isLongPressing)
                    return;
                // Splitting is enabled only when the container holds more than one graph;
                // otherwise the long press ends as a merge attempt on release.
                isSplitting = GetComponent<GraphContainer>().onLongPressConfirmed();
            }
        }
    }
    #endregion
}
