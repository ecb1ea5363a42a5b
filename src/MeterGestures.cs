/*
 * Turns pointer events into tap and two-finger pinch events. Pointer down and up keep a touch
 * count. A lone touch released within tapThreshold seconds fires onTap. Exactly two touches arm
 * pinch checks, which Update runs each frame from Input touches. A pinch fires once until every
 * touch lifts.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MeterGestures: UIBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public UnityEvent onPinchIn = new UnityEvent();
    public UnityEvent onPinchOut = new UnityEvent();
    public UnityEvent onTap = new UnityEvent();
    
    private bool triggered;
    
    private bool listeningToPinch = false;
    private bool listeningToTap = false;
    private int touchCount = 0;
    private int pinchThreshold = 100;
    
    private float t0;
    private float tapThreshold = 0.66f;
    
    private void Start()
    {}
    
    private void Update()
    {
        if (listeningToPinch && !triggered)
        {
            Vector2 d1 = Input.GetTouch(0).deltaPosition / Input.GetTouch(0).deltaTime;
            Vector2 d2 = Input.GetTouch(1).deltaPosition / Input.GetTouch(1).deltaTime;
            // The dot product of unnormalized velocities is below -0.9 when the fingers move
            // roughly opposite ways.
            if (Vector2.Dot(d1,d2) < -0.9f)
            {
                // This compares squared speed, so the speed must exceed 10 pixels per second.
                if (d1.sqrMagnitude > pinchThreshold || d2.sqrMagnitude > pinchThreshold)
                {
                    Vector2 p1 = Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition;
                    Vector2 p2 = Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition;
                    Vector2 p3 = Input.GetTouch(0).position;
                    Vector2 p4 = Input.GetTouch(1).position;
                    // The fingers were farther apart last frame than now, so they closed.
                    if (Mathf.Abs((p1-p2).sqrMagnitude) > Mathf.Abs((p3-p4).sqrMagnitude))
                    {
                        onPinchIn.Invoke();
                    }
                    else
                    {
                        onPinchOut.Invoke();
                    }
                    listeningToPinch = false;
                    triggered = true;
                }
            }
        }
    }
    
    public void OnPointerDown(PointerEventData e)
    {
        // Tap listening starts only when this press makes the count exactly 1. A second press ends
        // it.
        if (listeningToTap = (++touchCount == 1))
        {
            t0 = Time.time;
        }
        listeningToPinch = touchCount == 2;
    }
    
    public void OnPointerUp(PointerEventData e)
    {
        if (listeningToTap && Time.time - t0 < tapThreshold)
        {
            onTap.Invoke();
        }
        // Clearing triggered only after all touches lift allows one pinch per gesture.
        if ((--touchCount) == 0)
        {
            triggered = false;
        }
        listeningToPinch = touchCount == 2;
        listeningToTap = false;
    }
}
