/*
 * Per-sensor lookup tables indexed by the SensorType's integer value, plus helpers that convert
 * between raw readings, 0–1 factors and display strings, build graph axis ticks, and format dates.
 * Readings are clamped to MIN..MAX and scaled to a factor, and the axis and string helpers work
 * from those factors.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public static class Extensions
{
    #region string name
    static readonly string[] FULLNAME = { "Ambient temperature", "Temperature", "Noise level", "Light intensity", "Temperature" };
    public static readonly string[] HEADER_STRING = { "Amb.T (°C)", "IR.T (°C)", "Sound (dB)", "Light (Lux)", "T (°C)" };
    static readonly string[] UNIT_STRING = { "°C", "°C", "dB", "Lux", "°C" };

    public static string GetAxisName(this SensorType t)
    {
        return HEADER_STRING[(int)t];
    }
    /// <summary>
    /// min and max are factors; e.g. type 0 shown over 0..1 gives range 50, no interval exceeds it,
    /// i ends at 5, so ticks fall every 5 and labels every 10.
    /// </summary>
    public static AxisValue[] GetAxisValues(this SensorType t, float min, float max)
    {
        List<AxisValue> l = new List<AxisValue>();

        float amp = MAX[(int)t] - MIN[(int)t];
        float range = (max - min) * amp;
        float minValue = min * amp;
        float maxValue = max * amp;

        int i = 1;
        for (; i < intervals[(int)t].Length; i++)
            if (range < intervals[(int)t][i]) { i--; break; }
        float step = intervals[(int)t][i - 2 < 0 ? 0 : i - 2];
        float labelStep = intervals[(int)t][i - 1 < 0 ? 0 : i - 1];

        for (float f0 = ((int)Math.Floor(minValue / step)) * step; f0 <= maxValue; f0 += step)
        {
            // Skips ticks before the visible start or outside 0..amp; a tick gets a label only
            // when it lies within one step of a labelStep multiple.
            if (f0 < minValue || f0 < 0 || f0 > amp) continue;
            l.Add(
                new AxisValue()
                {
                    pos = (f0 - minValue) / range,
                    label = f0 % labelStep < step ? ValueString(t, f0 + MIN[(int)t], true) : string.Empty
                }
            );
        }
        return l.ToArray();
    }
    public static string Name(this SensorType t)
    {
        return FULLNAME[(int)t];
    }
    public static string HeaderString(this SensorType t)
    {
        return HEADER_STRING[(int)t];
    }
    public static string UnitString(this SensorType t)
    {
        return UNIT_STRING[(int)t];
    }
    #endregion String name
    #region Value

    static readonly float[] MAX = { 50, 100, 110, 100000, 100 };
    static readonly float[] MIN = { 0, 0, 50, 0, 0 };
    static readonly int[] OFFSET = { 0, 4, 8, 8, 0 };
    static float[][] intervals = { new float[]{0.1f, 0.5f, 1, 5, 10}, new float[]{0.1f, 0.5f, 1, 5, 10, 50}, new float[]{1, 5, 10}, new float[]{ 1, 5, 10, 50, 100, 500, 1000, 5000, 10000, 50000}, new float[]{0.1f, 0.5f, 1, 5, 10, 50} };
    
    public static float Value2Factor(this SensorType t, float v)
    {
        // Clamps, then scales to 0..1; e.g. for index 2 (MIN 50, MAX 110), 80 gives (80-50)/60 =
        // 0.5.
        v = Math.Max(Math.Min(v, MAX[(int)t]), MIN[(int)t]);
        return (v - MIN[(int)t]) / (MAX[(int)t] - MIN[(int)t]);
    }
    public static float Factor2Value(this SensorType t, float f)
    {
        // Inverse of Value2Factor, without clamping, so factors outside 0..1 map outside MIN..MAX.
        return f * (MAX[(int)t] - MIN[(int)t]) + MIN[(int)t];
    }
    public static string ValueString(this SensorType t, float f, bool isValue = false)
    {
        if (!isValue)
            f = Factor2Value(t, f);
        switch (t)
        {
            case SensorType.dB:
                return string.Format("{0,0:N0}", f);
            case SensorType.Lux:
                // Lux above 9999 is shown in thousands with one decimal, e.g. 12345 gives "12.3k";
                // valuefactorFromString reads that form back.
                return (f > 9999) ? string.Format("{0,0:F1}", f / 1000) + "k" : string.Format("{0,0:F0}", f);
            default:
                return string.Format("{0,0:F1}", f);
        }
    }
    public static SensorData getSensorData(this SensorType t, byte[] data)
    {

        byte[] bytes = new byte[4];
        // data must hold at least OFFSET+4 bytes, and BitConverter reads them in the platform's
        // byte order.
        Array.Copy(data, OFFSET[(int)t], bytes, 0, 4);

        float f;
        switch (t)
        {
            case SensorType.dB:
                // dB keeps only the lowest byte of the 32-bit value, while Lux shifts that byte
                // away and keeps the upper bits.
                f = BitConverter.ToInt32(bytes, 0) & 0xFF;
                break;
            case SensorType.Lux:
                f = BitConverter.ToInt32(bytes, 0) >> 8;
                break;
            default:
                f = BitConverter.ToSingle(bytes, 0);
                break;
        }
        return new SensorData(t, t.Value2Factor(f));
    }
    public static float valuefactorFromString(this SensorType t, string str)
    {
        // saving writes bright light as e.g. "12.3k"
        return Value2Factor(t, str.EndsWith("k") ? float.Parse(str.TrimEnd('k')) * 1000 : float.Parse(str));
    }

    public static bool isHex(this string str)
    {
        // Odd lengths fail, since each byte needs two hex digits.
        if ((str.Length & 0x01) != 0) return false;
        foreach (char c in str)
        {
            if (c >= '0' && c <= '9') continue;
            if (c >= 'a' && c <= 'f') continue;
            if (c >= 'A' && c <= 'F') continue;
            return false;
        }
        return true;
    }

    public static int UnixTimeStamp(this DateTime d) {
        // Counts seconds from 1970-01-01 with no time zone conversion; the cast drops fractional
        // seconds.
        return (int)d.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
    }

    public static string GetFNString(this DateTime d)
    {
        // Same pattern that FileInfo parses, so file names round-trip.
        return d.ToString("yyyyMMddHHmmss");
    }

    public static string GetString(this DateTime d)
    {
        return d.ToString("yyyy/MM/dd HH:mm:ss");
    }

    #endregion Value
}
