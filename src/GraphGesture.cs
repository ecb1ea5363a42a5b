using UnityEngine;
using UnityEngine.EventSystems;

public class GraphGesture: UIBehaviour, IPointerDownHandler, IPointerUpHandler
{
    #region fields
    // touch count
    private int tc;
    // timestamps
    private float st; // press down timestamp
    private float d0; // zoom distance
    private float pt; // previous tap
    // displacement
    private Vector2 p0 = Vector2.zero; // press down position (screen coords)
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
    private int[] tIdx = new int[]{-1,-1};
    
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
        
        if (tc == 2)
        {
            return;
        }
        tIdx[tc++] = e.pointerId;
        
        switch (tc)
        {
            case 1:
                st = Time.realtimeSinceStartup;
                p0 = e.position;
                break;
            case 2:
                d0 = (getTouch(tIdx[0]).position - e.position).sqrMagnitude;
                break;
        }
    }
    
    public void OnPointerUp(PointerEventData e)
    {
        if (ctrlLock != transform.GetSiblingIndex()) {
            return;
        }
        int i = System.Array.IndexOf(tIdx, e.pointerId);
        if (i < 0)
        {
            return;
        }
        if (i == 0)
            tIdx[0] = tIdx[1];
        tIdx[--tc] = -1;
        
        if (tc>0)
        {
            return;
        }
        ctrlLock = -1;
        
        var t = Time.realtimeSinceStartup;
        
        if (pt > 0)
        {
            if (t-pt <= DOUBLETAP_THRESHOLD)
            {
                GetComponent<GraphContainer>().onDoubleTap();
            }
            pt = 0;
        } else if (t - st < TAP_THRESHOLD)
        {
            if (pt == 0) pt = t;
        } else if (isLongPressed)
        {
            if (!isSplitting)
            {
                GraphScreen.Instance.onGraphMerge(e, GetComponent<GraphContainer>());
            } else if (!isTriggered)
            {
                GetComponent<GraphContainer>().onGraphSplit(false);
            }
        }
        
        isPanning = isSplitting = isLongPressed = isTriggered = false;
    }
    #endregion
    
    #region update
    // Input.GetTouch takes a place in the list, tIdx holds finger ids
    private Touch getTouch(int id)
    {
        return System.Array.Find(Input.touches, t => t.fingerId == id);
    }
    
    private void Update()
    {
        if (isTriggered)
        {
            return;
        }
        else if (tc == 0)
        {
            if (pt > 0 && Time.realtimeSinceStartup - pt > DOUBLETAP_THRESHOLD)
            {
                GetComponent<GraphContainer>().onTap();
                pt = 0;
            }
        }
        else if (tc > 1)
        {
            var d1 = (getTouch(tIdx[0]).position - getTouch(tIdx[1]).position).sqrMagnitude;
            GraphScreen.Instance.onGraphZoom(Mathf.Sqrt(d0/d1));
            d0 = d1;
        }
        else if (isLongPressed && tIdx[0] != -1)
        {
            if (isSplitting)
            {
                if ((p0.y - getTouch(tIdx[0]).position.y) / (transform as RectTransform).rect.height > 0.5f)
                    GetComponent<GraphContainer>().onGraphSplit(isTriggered = true);
            }
        }
        else
        {
            if (isPanning && tIdx[0] != -1)
            {
                GraphScreen.Instance.onGraphPan(getTouch(tIdx[0]).deltaPosition.x/(transform as RectTransform).rect.width);
            }
            else if (tIdx[0] != -1)
            {
                bool isDragging = (getTouch(tIdx[0]).position - p0).sqrMagnitude > DRAG_THRESHOLD;
                isPanning = isDragging;
                if (isDragging)
                    return;
                
                bool isLongPressing = Time.realtimeSinceStartup - st > LONGPRESS_THRESHOLD;
                isLongPressed = isLongPressing;
                if (!isLongPressing)
                    return;
                isSplitting = GetComponent<GraphContainer>().onLongPressConfirmed();
            }
        }
    }
    #endregion
}
