/*
 * Draws one sensor channel as a WMG_Axis_Graph with two series: a line series of sampled values
 * and a point-only series of snapshots. All graphs share the static Range, a VisibleRange of data
 * indices. Each frame, Update compares the axis bounds with Range and shifts the series by adding
 * or removing points at either end, so it holds indices minInt to maxInt; it falls back to
 * resetGraph when a shift reaches the current point count. The y axis is refitted whenever
 * NeedUpdateGraphY is set or the rect size changes. Only the graph at sibling index 0 redraws its
 * GraphContainer's x-axis ruler.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class LineGraph : UIBehaviour
{
    public GameObject prefab; // tick label prefab
    public GameObject prefab2; // y axis tick label prefab
    public Text YAxisLabel; // y axis label
    public Transform YAxisMarks; // y axis marks
    
    private WMG_Axis_Graph graph;
    
    private WMG_Series series; // display data
    private WMG_Series series_snap; // snapshot series
    /// <summary>
    /// Data indices the series currently spans; Update diffs these against Range to know which
    /// points to add or drop.
    /// </summary>
    private int _currMaxX;
    private int _currMinX;
    
    private int dataIdx=0;
    
    /// <summary>
    /// Shared by every LineGraph. Each init replaces it, so the most recently initialized graph
    /// sets the window for all.
    /// </summary>
    public static VisibleRange Range { get; private set; }
    
    public bool NeedUpdateGraphY { get; set; }
    
    public Color LineColor
    {
        get { return series.lineColor; }
        set { series.lineColor = value; }
    }
    
    private float upperPadding
    {
        // Converts the fixed pixel padding to a fraction of the graph height: at CanvasScale 1 and
        // height 200, 20 px gives 0.1 and the 40 px lower padding gives 0.2.
        get { return UPPER_PADDING_INT * Util.CanvasScale / (transform as RectTransform).rect.height; }
    }
    
    private float lowerPadding
    {
        get { return LOWER_PADDING_INT * Util.CanvasScale / (transform as RectTransform).rect.height; }
    }
    
    private readonly float UPPER_PADDING = 0.1f;
    private readonly float LOWER_PADDING = 0.2f;
    
    /* paddings in pixel */
    private readonly int UPPER_PADDING_INT = 20;
    private readonly int LOWER_PADDING_INT = 40;
    
    private Color[] colors = new Color[]{Color.red, Color.green,Color.blue,Color.yellow};
    
    /// <summary>
    /// Candidate tick spacings in seconds, from half a second to ten days. They must stay ascending
    /// for the scan in updateXAxis.
    /// </summary>
    private readonly float[] intervals = new float[]{0.5f, 1, 5, 10, 30, 60, 5*60, 10*60, 30*60, 3600, 6*3600, 12*3600, 24*3600, 24*3600*5, 24*3600*10};
    
    private bool fix=false;
    private SensorType sType;
    private float prevW;
    private float prevH;
    
    #region interface implementation
    public void init(int i, Color? c=null)
    {
        dataIdx = i;
        sType = DataManager.Instance.GetSensorType(i);
        
        series = (graph = GetComponent<WMG_Axis_Graph>()).addSeries();
        series.hidePoints = true;
        series.lineScale = 0.5f;
        // Without an explicit color, i indexes the four-entry colors array.
        series.lineColor = c ?? colors[i];
        
        series_snap = graph.addSeries();
        series_snap.hideLines = true;
        series_snap.lineScale = 0.75f;
        series_snap.pointColor = c ?? colors[i];
        
        if (DataManager.Instance.DataAvailable)
        {
            // Loads at most GraphScreen.MIN_COUNT points, starting at index 0.
            series.pointValues.AddRange(DataManager.Instance.getDataPoints(dataIdx, 0, Mathf.Min(DataManager.Instance.GraphDataCount,GraphScreen.MIN_COUNT)));
        }
        
        // With imported data the window ends at the last loaded point, otherwise at index 20. The
        // VisibleRange constructor caps its length at 100.
        Range = new VisibleRange(DataManager.Instance.dataIsImported ? series.pointValues.Count - 1 : 20);
        
        graph.xAxis.AxisMaxValue = Range.max;
        graph.xAxis.AxisMinValue = Range.min;
        _currMaxX = Range.maxInt;
        _currMinX = Range.minInt;
        
        if (transform.GetSiblingIndex() == 0)
            updateXAxis();
        
        NeedUpdateGraphY = true;
    }
    
    private void Update()
    {
        // Skipped while GraphScreen is filling the graph; the y-axis refit below still runs.
        if (!GraphScreen.Instance.isFillingGraph && (graph.xAxis.AxisMaxValue != Range.max || graph.xAxis.AxisMinValue != Range.min))
        {
            // Positive offsets mean an edge moved right. A window moving from 0..20 to 3..23 drops
            // 3 points from the front and appends indices 21 to 23.
            int offsetMinX = Range.minInt - _currMinX;
            int offsetMaxX = Range.maxInt - _currMaxX;
            if (offsetMinX != 0 || offsetMaxX != 0)
            {
                // The incremental update is used only while each shift is smaller than the number
                // of points held; a larger jump reloads the whole window.
                if (offsetMinX < series.pointValues.Count && -offsetMaxX < series.pointValues.Count)
                {
                    if (offsetMinX < 0)
                    {
                        series.pointValues.InsertRange(0, DataManager.Instance.getDataPoints(dataIdx, Range.minInt, -offsetMinX));
                        // Snapshots are fetched only for the newly exposed indices, from
                        // Range.minInt up to just before the old left edge.
                        Vector2[] snaps = DataManager.Instance.getSnapshotPoints(dataIdx, Range.minInt, _currMinX-1);
                        if (snaps.Length > 0)
                        {
                            series_snap.pointValues.InsertRange(0, snaps);
                        }
                    } else {
                        series.pointValues.RemoveRange(0, offsetMinX);
                        int s = 0;
                        // Counting stops at the first snapshot inside the window, so this trims
                        // correctly only when snapshots are in ascending x order.
                        foreach (Vector2 p in series_snap.pointValues)
                        {
                            if (p.x < Range.minInt)
                            {
                                ++s;
                            } else break;
                        }
                        if (s > 0)
                            series_snap.pointValues.RemoveRange(0,s);
                    }
                    
                    if (offsetMaxX > 0)
                    {
                        series.pointValues.AddRange(DataManager.Instance.getDataPoints(dataIdx, _currMaxX + 1, offsetMaxX));
                        Vector2[] snaps2 = DataManager.Instance.getSnapshotPoints(dataIdx, _currMaxX+1, Range.maxInt);
                        if (snaps2.Length > 0)
                        {
                            series_snap.pointValues.AddRange(snaps2);
                        }
                    } else {
                        // With offsetMaxX of zero this removes nothing, but the snapshot trim
                        // still runs.
                        series.pointValues.RemoveRange(series.pointValues.Count + offsetMaxX, -offsetMaxX);
                        int s = 0;
                        foreach (Vector2 p in System.Linq.Enumerable.Reverse(series_snap.pointValues))
                        {
                            if (p.x > Range.maxInt)
                            {
                                ++s;
                            } else break;
                        }
                        if (s > 0)
                            series_snap.pointValues.RemoveRange(series_snap.pointValues.Count-s,s);
                    }
                    
                    _currMinX = Range.minInt;
                    _currMaxX = Range.maxInt;
                    NeedUpdateGraphY = true;
                } else {
                    resetGraph();
                }
            }
            
            // Float bounds are copied even when the integer edges did not change, so sub-index
            // pans still move the axis.
            graph.xAxis.AxisMaxValue = Range.max;
            graph.xAxis.AxisMinValue = Range.min;
            if (transform.GetSiblingIndex() == 0)
                updateXAxis();
        }
        updateGraphY();
    }
    
    private void updateXAxis()
    {
        Transform labels = GetComponentInParent<GraphContainer>().xAxis;
        
        // Index positions are multiplied by Interval to turn them into the axis's time values.
        float interval = DataManager.Instance.Interval;
        
        // padMid clamps the tick start to 0 when the window begins before the first index.
        // padStart keeps the true left edge used for positioning.
        float minPadding = Range.min < 0 ? -Range.min : 0;
        float padStart = Range.min * interval;
        float padMid = (Range.min + minPadding) * interval;
        float padEnd = Range.max * interval;
        float len = Range.axisLength * interval;
        
        // Finds the first spacing larger than the visible span and steps back one. If none is
        // larger, i ends at intervals.Length.
        int i = 1;
        for (; i < intervals.Length; i++)
        {
            if (len < intervals[i])
            {
                --i;
                break;
            }
        }
        
        List<float> vals = new List<float>();
        // Minor ticks use the spacing two below and labels use the one just below. With Interval 1
        // and a 21 s span, i is 3, giving ticks every 1 s and labels every 5 s. Below a 1 s span,
        // i is 0 and both use 0.5 s.
        float step = intervals[i-2 < 0 ? 0 : i-2];
        float labelStep = intervals[i-1 < 0 ? 0 : i-1];
        float t0 = (float)Math.Floor(padMid/step)*step;
        while(t0 <= padEnd)
        {
            // The sign encodes the tick kind: labeled ticks are stored negated, so 0 and multiples
            // of labelStep come out as zero or negative.
            vals.Add(t0 % labelStep == 0 ? -t0 : t0);
            t0 += step;
        }
        
        Util.clearChild(labels.transform);
        
        // change anchor
        foreach (float val in vals)
        {
            var o = Instantiate(prefab).transform as RectTransform;
            // Anchors place each tick as a fraction of the visible span, measured from the left
            // edge.
            float pos = Mathf.Abs(val) - padStart;
            Vector2 m = o.anchorMax;
            Vector2 n = o.anchorMin;
            m.x = pos / len;
            n.x = pos / len;
            o.anchorMax = m;
            o.anchorMin = n;
            
            // mark label text
            String labelText = string.Empty;
            if (val <= 0)
            {
                TimeSpan dt = TimeSpan.FromSeconds(Math.Abs(val));
                // Labeled ticks show the hours, minutes and seconds of elapsed time, with a day
                // count prefixed once a day is reached. For example, 90061 s gives 1d 01:01"01'.
                labelText = string.Format("{0:00}:{1:00}\"{2:00}'", dt.Hours, dt.Minutes, dt.Seconds);
                if (dt.Days > 0)
                {
                    labelText = labelText.Insert(0, string.Format("{0}d ", dt.Days));
                }
                o.GetComponentInChildren<Image>().enabled = true;
            } else {
                // Unlabeled ticks keep empty text and shrink their second image to a short mark.
                o.GetComponentsInChildren<Image>()[1].rectTransform.sizeDelta = new Vector2(0.66f, 7f);
            }
            o.GetComponentInChildren<Text>().text = labelText;
            o.SetParent(labels, false);
        }
    }
    
    public void resetGraph()
    {
        series.pointValues.Clear();
        // Reloads every index from minInt to maxInt inclusive and the snapshots in that span. It
        // then syncs the tracked edges and axis bounds so Update sees no offset.
        series.pointValues.AddRange(DataManager.Instance.getDataPoints(dataIdx, Range.minInt, Range.lengthInt));
        
        series_snap.pointValues.Clear();
        var snaps = DataManager.Instance.getSnapshotPoints(dataIdx, Range.minInt, Range.maxInt);
        if (snaps.Length > 0)
        {
            series_snap.pointValues.AddRange(snaps);
        }
        
        _currMinX = Range.minInt;
        _currMaxX = Range.maxInt;
        graph.xAxis.AxisMaxValue = Range.max;
        graph.xAxis.AxisMinValue = Range.min;
        
        NeedUpdateGraphY = true;
    }
    
    public void updateGraphY()
    {
        // A size change forces a refit even without NeedUpdateGraphY, since the pixel paddings
        // depend on the height.
        bool xAxisNeedUpdate = prevW != (transform as RectTransform).rect.width || prevH != (transform as RectTransform).rect.height;
        // A zero height is skipped because the padding properties divide by it.
        if ((transform as RectTransform).rect.height == 0 || (!NeedUpdateGraphY && !xAxisNeedUpdate))
            return;
        
        // when GraphY is fitted, auto calc both AxisMaxValue and AxisMinValue
        if (GraphScreen.Instance.FitGraphY && series.pointValues.Count>0)
        {
            float minVal = 1, maxVal = 0;
            foreach (Vector2 p in series.pointValues)
            {
                if (p.y<minVal)
                    minVal = p.y;
                if (p.y>maxVal)
                    maxVal = p.y;
            }
            float range = maxVal-minVal;
            // A flat series gets a 0.1 span so the axis still has height.
            if (range == 0)
                range = 0.1f;
            
            // Dividing by the unpadded fraction keeps the data in the middle band. Min 0.2 and max
            // 0.6 with paddings 0.1 and 0.2 give a span of 0.571, an axis max of 0.657 and a min
            // of 0.086.
            range /= 1 - upperPadding - lowerPadding;
            graph.yAxis.AxisMaxValue = maxVal + range*upperPadding;
            graph.yAxis.AxisMinValue = minVal - range*lowerPadding;
        }
        else
        {
            // Without fitting, 0..1 is treated as the data range and padded the same way; paddings
            // 0.1 and 0.2 give an axis from -0.286 to 1.143.
            float ratio = 1/(1-upperPadding-lowerPadding);
            graph.yAxis.AxisMaxValue = 1 + ratio*upperPadding;
            graph.yAxis.AxisMinValue = 0 - ratio*lowerPadding;
        }
        
        prevW = (transform as RectTransform).rect.width;
        prevH = (transform as RectTransform).rect.height;
        NeedUpdateGraphY = false;
        updateYAxis();
        
        // After a resize, the ruler is redrawn only by the first graph, since the container holds
        // a single x axis.
        if (xAxisNeedUpdate && transform.GetSiblingIndex() == 0)
            updateXAxis();
    }
    
    void updateYAxis()
    {
        // The sensor type turns the current y bounds into marks with anchor positions and label
        // text.
        AxisValue[] labels = sType.GetAxisValues(graph.yAxis.AxisMinValue, graph.yAxis.AxisMaxValue);
        
        // set color
        Color c = series.lineColor;
        YAxisMarks.gameObject.GetComponentInParent<Image>().color = c;
        YAxisLabel.color = c;
        YAxisLabel.text = sType.GetAxisName();
        
        // Old marks are cleared so each refit rebuilds the full set.
        Util.clearChild(YAxisMarks);
        foreach (AxisValue val in labels)
        {
            var o = Instantiate(prefab2).transform as RectTransform;
            Vector2 m = o.anchorMax;
            Vector2 n = o.anchorMin;
            m.y = val.pos;
            n.y = val.pos;
            o.anchorMax = m;
            o.anchorMin = n;
            
            // set y axis label color
            o.GetComponentInChildren<Text>().text = val.label;
            
            o.GetComponentInChildren<Text>().color = c;
            o.GetComponentsInChildren<Image>()[1].color = c;
            // Unlabeled marks become short minor ticks; labeled ones enable their first image.
            if (val.label == string.Empty)
                o.GetComponentsInChildren<Image>()[1].rectTransform.sizeDelta = new Vector2(5.5f, 0.66f);
            else
                o.GetComponentInChildren<Image>().enabled = true;
            o.SetParent(YAxisMarks, false);
        }
    }
    
    public void pullNewData()
    {
        // Appends the newest sample at the end of the line series and requests a y refit.
        series.pointValues.Add(DataManager.Instance.getLatestDataPoint(dataIdx));
        NeedUpdateGraphY = true;
    }
    
    public void pullNewSnap()
    {
        // Snapshots are appended without requesting a y refit.
        series_snap.pointValues.Add(DataManager.Instance.getLatestSnapshotPoint(dataIdx));
    }
    #endregion
}

/// <summary>
/// A window of data indices given by a midpoint and half-length. scale and move clamp it to the
/// available data and report whether its right edge sits on the newest index.
/// </summary>
public class VisibleRange
{
    /* range factory constants */
    private readonly float DEFAULT_LENGTH = 20f;
    private readonly float DEFAULT_HALF = 10f;
    private readonly float DEFAULT_MID = 10f;
    private readonly float MAX_HALF = 100f;
    private readonly float MIN_HALF = 5f;
    
    /* region */
    private readonly float PADDING = 0.2f;
    private readonly int PADDING_INT = 40;
    
    public float half { get; private set; }
    public float midPoint { get; set; }
    /// <summary>
    /// min sits axisLength below max, so the visible axis is longer than length whenever right is
    /// below 1.
    /// </summary>
    public float min { get { return max - length / right; } }
    public float max { get { return midPoint + half; } }
    public float length { get { return half * 2; } }
    public float axisLength { get { return length / right; } }
    /// <summary>
    /// minInt is clamped to 0 and lengthInt counts both edges inclusively: min 2.3 and max 21.6
    /// give 2, 22 and 21.
    /// </summary>
    public int minInt { get { return Mathf.Max(Mathf.FloorToInt(min),0); } }
    public int maxInt { get { return Mathf.CeilToInt(max); } }
    public int lengthInt { get { return (maxInt - minInt) + 1; } }
    public float right { get { return 1 - PADDING_INT / GraphScreen.Instance.Width; } }
    
    // range constructors
    public VisibleRange(int max)
    {
        // The length is capped at 100 and the window ends exactly at max: max 20 gives half 10 and
        // midPoint 10.
        float len = max > MAX_HALF ? MAX_HALF : max;
        half = len / 2;
        midPoint = max-half;
    }
    
    // @param s: scale factor
    public bool scale(float s)
    {
        int maxIndex = DataManager.Instance.GraphDataCount - 1;
        float halfOfMaxLength = maxIndex / 2f;
        // The clamps run in order, so MIN_HALF wins over the data-length cap when both apply.
        half *= s;
        if (half > halfOfMaxLength)
        {
            half = halfOfMaxLength;
        }
        if (half > MAX_HALF)
        {
            half = MAX_HALF;
        }
        if (half < MIN_HALF)
        {
            half = MIN_HALF;
        }
        // The right edge is pinned to the newest index, then the window is kept from starting
        // before index 0.
        if (max > maxIndex)
        {
            midPoint = maxIndex - half;
        }
        if (midPoint < half)
        {
            midPoint = half;
        }
        // True when the window ends exactly at the newest index; move reports the same.
        return max == maxIndex;
    }
    
    // @param d: move distance
    public bool move(float d=-1)
    {
        int maxIndex = DataManager.Instance.GraphDataCount - 1;
        // d is measured in window lengths, and positive values move toward earlier data. With
        // length 20, d 0.1 moves midPoint 2 back; the default -1 moves one full window forward.
        midPoint -= d * length;
        if (max > maxIndex)
        {
            midPoint = maxIndex - half;
        }
        if (midPoint - half < 0)
        {
            midPoint = half;
        }
        return max == maxIndex;
    }
}
