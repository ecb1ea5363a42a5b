/*
 * Shared chart types: an axis tick position with its label, the label content options, and the
 * meter layout styles.
 */
using UnityEngine;

//=============================================================================

public struct AxisValue
{
    public float pos;
    public string label;
}

//=============================================================================

public static class WMG_Enums
{
    public enum labelTypes : int
    {
        None,
        Labels_Only,
        Labels_Percents,
        Labels_Values,
        Labels_Values_Percents,
        Values_Only,
        Percents_Only,
        Values_Percents
    };
}

public enum MeterType
{
    Circle,
    SemiCircle,
    Vertical
}
