// Stand-in for Graph Maker's axis graph: it keeps the axis ranges and the series' points; it draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class WMG_Axis
{
    public float AxisMinValue { get; set; }
    public float AxisMaxValue { get; set; }
}

public class WMG_Axis_Graph : MonoBehaviour
{
    public WMG_Axis xAxis = new WMG_Axis(), yAxis = new WMG_Axis();

    public WMG_Series addSeries()
    {
        GameObject go = new GameObject("Series");
        go.transform.SetParent(transform, false);
        return go.AddComponent<WMG_Series>();
    }
}

public class WMG_Series : MonoBehaviour
{
    public List<Vector2> pointValues;
    public Color lineColor, pointColor;
    public float lineScale;
    public bool hidePoints, hideLines;
}
