/*
 * Pairs a sensor type with a reading and derives its display text and meter index from them.
 */
using System;
using UnityEngine;

public enum SensorType
{
    AmbT,
    IRT,
    dB,
    Lux,
    T,
    /// <summary>
    /// Other has the same value as T, so the two cannot be told apart.
    /// </summary>
    Other = T,
};

public class SensorData
{
    public SensorData(SensorType t, float f) {
       Type = t;
       ValueFactor = f;
    }

    public SensorType Type { get; private set; }
    public float ValueFactor { get; private set; }
    public string ValueString { get { return Extensions.ValueString(Type, ValueFactor, false); } }
    /// <summary>
    /// T maps to 1, the same as IRT; the others use their enum value, so AmbT gives 0 and Lux gives
    /// 3.
    /// </summary>
    public int MeterType { get { return ((Type == SensorType.T) ? 1 : (int)Type); } }
}
