/*
 * Keeps the live readings of the chosen Bluetooth sensors and records them into per-channel series
 * for graphing, saving as CSV and loading back. Setting ListenList decodes each device's byte into
 * meter channels and starts a coroutine that refreshes latestData in that channel order.
 * setPlotting copies the meter channels into graphData and starts a second coroutine that appends
 * one value per channel every Interval seconds. Snapshots mark chosen sample indices, and getRow
 * formats any sample or snapshot as time-stamped text. The static events are invoked directly, so
 * each needs a subscriber before the code that raises it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using System.Linq;

public class DataManager : MonoBehaviour
{
    /// <summary>
    /// WaitForSeconds(0) resumes on the next frame, so the latest readings are refreshed about once
    /// per frame.
    /// </summary>
    const float dataUpdateInterval = 0f;
    public static Action onDataSourceChanged, onGraphDataUpdated, onSnapshotTaken, onStreamDataUpdated;
    public static Action<bool> onPlotStateChanged;

    /// <summary>
    /// Indexed by channel in the order ListenList decodes them, matching meterTypes and
    /// meterLabels.
    /// </summary>
    SensorData[] latestData = null;
    public List<SensorType> graphTypes, meterTypes;
    public List<string> graphLabels, meterLabels;
    Coroutine worker = null, plotter = null;

    public static DataManager Instance { get; private set; }
    public bool DataAvailable => GraphDataCount > 0;
    public bool hasSnapshots => snapshotCounts > 0;
    /// <summary>
    /// Reads only channel 0 because takeSnapshot adds to every channel at once, so all snapshot
    /// lists share one count.
    /// </summary>
    public int snapshotCounts => snapshots != null && snapshots.Length > 0 ? snapshots[0].Count : 0;
    public SensorType GetSensorType(int i) { return graphTypes[i]; }
    public bool DataUnsaved { get; private set; } = false;
    public float LastUpdateTime { get; private set; } = 0f;
    public float Interval { get; set; }
    public float Duration { get; set; }
    public DateTime plottingStartTime;
    /// <summary>
    /// Channel 0 stands for all channels, since updateGraphData appends to every list in the same
    /// pass.
    /// </summary>
    public int GraphDataCount => graphData != null && graphData.Length > 0 ? graphData[0].Count : 0;
    private List<float>[] graphData;
    private List<Vector2>[] snapshots;
    private int minSnap, maxSnap;
    Dictionary<string, byte> _listenList;
    public bool dataIsImported { get; private set; } = false;
    public bool isPlotting { get; private set; } = false;

    void Awake()
    {
        Instance = this;
        Instance.Interval = PlayerPrefs.GetFloat("defaultSamplingInterval", Util.DEFAULT_SAMPLING_INTERVAL);
        Instance.Duration = PlayerPrefs.GetFloat("defaultSamplingDuration", Util.DEFAULT_SAMPLING_DURATION);
    }

    public void takeSnapshot()
    {
        // The x of a snapshot is a sample index; the check skips a second snapshot of the same
        // sample, e.g. two presses before the next sample arrives.
        int lastXPos = graphData[0].Count - 1;
        if (snapshots[0].Count == 0 || snapshots[0].Last().x != lastXPos)
        {
            for (int i = 0; i < snapshots.Length; ++i)
                snapshots[i].Add(new Vector2(lastXPos, graphData[i].Last()));
            onSnapshotTaken();
        }
    }

    /// <summary>
    /// A negative i gives the header row: an empty time cell, then one header per graph type.
    /// Otherwise the time is plottingStartTime plus Interval times the sample index, e.g. Interval
    /// 0.5 and index 4 give start plus 2 s. Because the time cell comes first, arr.Count - 1 is the
    /// index of the channel whose value is being added.
    /// </summary>
    public string[] getRow(int i = -1, bool isSnapshot = false, bool needDate = false)
    {
        List<string> arr = new List<string>();
        if (i < 0)
        {
            arr.Add(string.Empty);
            foreach (var type in graphTypes)
                arr.Add(type.HeaderString());
        }
        else if (isSnapshot)
        {
            arr.Add(plottingStartTime.AddSeconds(Interval * snapshots[0][i].x).ToString(needDate ? "yyyy/MM/dd HH:mm:ss.fff" : "HH:mm:ss.f"));
            foreach (var type in graphTypes)
                arr.Add(type.ValueString(snapshots[arr.Count - 1][i].y));
        }
        else
        {
            arr.Add(plottingStartTime.AddSeconds(Interval * i).ToString(needDate ? "yyyy/MM/dd HH:mm:ss.fff" : "HH:mm:ss.f"));
            foreach (var type in graphTypes)
                arr.Add(type.ValueString(graphData[arr.Count - 1][i]));
        }
        return arr.ToArray();
    }

    public Dictionary<string, byte> ListenList
    {
        get => _listenList;
        set
        {
            // Stops the plotter loop at its next check, since the channel layout graphData was
            // built from is about to change.
            isPlotting = false;
            if (worker != null)
                StopCoroutine(worker);

            _listenList = value;
            latestData = new SensorData[DataSourceItemBase.DataSourceSum];
            meterLabels.Clear();
            meterTypes.Clear();
            foreach (var k in _listenList)
            {
                // Low nibble is how many channels are on, high nibble is a bit mask of which; bits
                // are scanned upward until count is used up. Bit n above 0 maps to SensorType n,
                // bit 0 to type 0 or Other for a probe. Example: 0x52 gives count 2 and mask 0101,
                // so bits 0 and 2.
                int i = 0, count = k.Value & 0x0f, flag = k.Value >> 4;
                var dev = BluetoothManager.Instance.getDevice(k.Key);
                while (count > 0)
                {
                    if ((flag & 1 << i++) > 0)
                    {
                        meterLabels.Add(dev.DisplayName);
                        meterTypes.Add((SensorType)(i - 1 > 0 ? i - 1 : dev.IsProbe ? (int)SensorType.Other : 0));
                        --count;
                    }
                }
            }
            worker = StartCoroutine(updateLatestData());
            onDataSourceChanged();
        }
    }

    IEnumerator updateLatestData()
    {
        while (true)
        {
            LastUpdateTime = Time.realtimeSinceStartup;
            int idx = 0;
            // Uses the same decoding as the ListenList setter so idx lines up with meterTypes and
            // meterLabels.
            foreach (var k in _listenList)
            {
                int i = 0, count = k.Value & 0x0f, flag = k.Value >> 4;
                var dev = BluetoothManager.Instance.getDevice(k.Key);
                while (count > 0)
                {
                    if ((flag & 1 << i++) > 0)
                    {
                        latestData[idx++] = dev.getData((SensorType)(i - 1 > 0 ? i - 1 : dev.IsProbe ? (int)SensorType.Other : 0));
                        --count;
                    }
                }
            }
            yield return new WaitForSeconds(dataUpdateInterval);
        }
    }

    public SensorData getLatestData(int i)
    {
        return latestData[i];
    }

    public int getDataCount()
    {
        return graphData == null ? 0 : graphData.Length;
    }

    public void togglePlotting()
    {
        setPlotting(!isPlotting);
    }

    public void setPlotting(bool b)
    {
        if (plotter != null)
            StopCoroutine(plotter);
        // Stores b in isPlotting and then tests it.
        if (isPlotting = b)
        {
            // A new run restarts the clock, marks the data as live rather than imported and
            // rebuilds the series from the current meters.
            plottingStartTime = DateTime.Now;
            dataIsImported = false;
            prepareForPlotting();
        }
        onPlotStateChanged(b);
        if (b)
            plotter = StartCoroutine(updateGraphData());
    }

    IEnumerator updateGraphData()
    {
        while (isPlotting)
        {
            // graphData index i matches latestData index i because both follow the meter channel
            // order.
            for (int i = 0; i < graphData.Length; ++i)
                graphData[i].Add(latestData[i].ValueFactor);
            onGraphDataUpdated();
            // A Duration of zero or less means plotting runs until stopped.
            if (Duration > 0)
            {
                if (DateTime.Now.Subtract(plottingStartTime).TotalSeconds > Duration)
                {
                    setPlotting(false);
                }
            }
            yield return new WaitForSeconds(Interval);
        }
    }

    public Vector2 getLatestDataPoint(int i)
    {
        return new Vector2(graphData[i].Count - 1, graphData[i].Last());
    }

    public Vector2 getLatestSnapshotPoint(int i)
    {
        return snapshots[i].Last();
    }

    /// <summary>
    /// Points use the sample index as x, and the range is clamped to the end of the list: with 10
    /// samples, sIdx 8 and length 5 give 2 points at x 8 and 9.
    /// </summary>
    public Vector2[] getDataPoints(int dataIdx, int sIdx, int length)
    {
        List<Vector2> ret = new List<Vector2>();
        foreach (var dat in graphData[dataIdx].GetRange(sIdx, Mathf.Min(graphData[dataIdx].Count - sIdx, length)))
            ret.Add(new Vector2(sIdx++, dat));
        return ret.ToArray();
    }

    /// <summary>
    /// Keeps snapshots whose sample index lies in the inclusive range sIdx to eIdx.
    /// </summary>
    public Vector2[] getSnapshotPoints(int dataIdx, int sIdx, int eIdx)
    {
        List<Vector2> ret = new List<Vector2>();
        foreach (var dat in snapshots[dataIdx])
        {
            if (dat.x >= sIdx && dat.x <= eIdx)
                ret.Add(dat);
        }
        return ret.ToArray();
    }

    /// <summary>
    /// Only resets the series and clears labels and types; the caller must add one label and type
    /// per channel.
    /// </summary>
    public void prepareForPlotting(int count)
    {
        graphData = new List<float>[count];
        snapshots = new List<Vector2>[count];
        graphLabels.Clear();
        graphTypes.Clear();
        for (int i = 0; i < count; ++i)
        {
            graphData[i] = new List<float>();
            snapshots[i] = new List<Vector2>();
        }
        minSnap = maxSnap = 0;
    }

    public void prepareForPlotting()
    {
        prepareForPlotting(meterTypes.Count);
        graphTypes.AddRange(meterTypes);
        graphLabels.AddRange(meterLabels);
    }

    public void saveData()
    {

        // The suggested file name is the run's start time.
        InputDialog.Show("Save data", "Please input file name:", plottingStartTime.ToString("yyyyMMddHHmmss"), (fname) =>
        {
            StreamWriter writer = File.CreateText(Util.DataPath + $"/{fname}.csv");
            writer.Write("Time" + Util.Separater);
            // i is incremented inside the write, so after the last label i equals the channel
            // count and a newline is written instead of a separator.
            for (int i = 0; i < graphData.Length;)
                writer.Write($"{graphLabels[i]}:{graphTypes[i++].HeaderString()}{(i == graphData.Length ? '\n' : Util.Separater)}");
            for (int i = 0; i < graphData[0].Count; ++i)
                writer.WriteLine(string.Join(Util.SeparaterStr, getRow(i, false, true)));
            writer.Close();
        });
    }

    /// <summary>
    /// Without a stream the named file under Util.DataPath is read in the header format; a given
    /// stream is read in the headerless format, with label naming its channels.
    /// </summary>
    public void readData(string label, StreamReader stream = null)
    {
        dataIsImported = true;
        setPlotting(false);
        if (stream == null)
            readDataStream(new StreamReader(File.OpenRead(Util.DataPath + $"/{label}")));
        else
            readDataStream(stream, label);
        LoadingDialog.Hide(null);
        GraphScreen.Instance.clearGraphs();
        if (!AppManager.Instance.goTo("GraphScreen"))
            GraphScreen.Instance.show();
    }

    private void readDataStream(StreamReader stream, string label = "")
    {
        // Header format, as written by saveData: first line holds label:type pairs, times carry
        // milliseconds, values start at column 1. Headerless format: space-separated, date and
        // time in the first two columns, values from column 2, and the first line is already data.
        bool hasHeader = label == string.Empty, firstLine = true;
        string timeFormat = "yyyy/MM/dd HH:mm:" + (hasHeader ? "ss.fff" : "ss");
        int shift = hasHeader ? 1 : 2, count = -1;
        DateTime lastTime = DateTime.Now;
        while (!stream.EndOfStream)
        {
            var arr = stream.ReadLine().Split(hasHeader ? Util.Separater : ' ');
            if (firstLine)
            {
                firstLine = false;
                prepareForPlotting(arr.Length - shift);
                for (int i = 0; i < graphData.Length; ++i)
                {
                    var pair = arr[i + 1].Split(':');
                    graphLabels.Add(hasHeader ? pair[0] : label);
                    // Headerless input gets Other for a single channel, otherwise the SensorType
                    // matching its column position.
                    graphTypes.Add(hasHeader ? Util.getTypeFromTypeString(pair[1]) : graphData.Length == 1 ? SensorType.Other : (SensorType)i);
                }
                // MinValue marks that the first data row after the header must set the start time.
                plottingStartTime = hasHeader ? DateTime.MinValue : DateTime.ParseExact(arr[0] + ' ' + arr[1], timeFormat, CultureInfo.InvariantCulture);
                if (hasHeader)
                    continue;
            }
            else if (plottingStartTime == DateTime.MinValue)
                plottingStartTime = DateTime.ParseExact(arr[0], timeFormat, null);
            else
                lastTime = DateTime.ParseExact(arr[0] + (hasHeader ? string.Empty : ' ' + arr[1]), timeFormat, hasHeader ? null : CultureInfo.InvariantCulture);
            for (int i = 0; i < graphData.Length; ++i)
                graphData[i].Add(graphTypes[i].valuefactorFromString(arr[i + shift]));
        }
        // The interval is the span divided by the gaps between samples. If it is not a whole
        // multiple of 100 ms it is rounded up to a tenth of a second and the duration padded by a
        // second: 1000 ms over 5 samples gives 250 ms, so Interval 0.3 and Duration 2.
        var totalMs = lastTime.Subtract(plottingStartTime).TotalMilliseconds;
        var intervalMs = (float)(totalMs / (graphData[0].Count - 1));
        if (intervalMs % 100 != 0) {
            Interval = Mathf.Ceil(intervalMs / 100) / 10;
            Duration = (float)(totalMs / 1000 + 1);
        } else {
            Interval = intervalMs/1000;
            Duration = (float)totalMs/1000;
        }
    }
}
