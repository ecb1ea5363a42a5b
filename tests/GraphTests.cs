using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GraphTests
{
    static LineGraph[] lineGraphs => Program.find("GraphScreen").GetComponentsInChildren<LineGraph>();
    static WMG_Series series(LineGraph g, int i = 0) => g.GetComponentsInChildren<WMG_Series>()[i];
    static WMG_Axis_Graph axes(LineGraph g) => g.GetComponent<WMG_Axis_Graph>();
    static readonly string[] drag = { "down GraphContainer 0 500 200", "move 0 400 200", "move 0 200 200", "wait 0.3", "up 0", "wait 0.3" };

    static void import(int samples)
    {
        App.goTo("LandingScreen");
        string file = App.csv("graph.csv", samples, "DL-MainA:Amb.T (°C)", "DL-MainB:Sound (dB)");
        DataManager.Instance.readData(file);
        Player.frame();
    }

    [Fact]
    public void PlotsEverySensorAndScrollsAfterTwentyOnePoints()
    {
        import(30);
        App.pickLogger("DL-MainPlot");
        App.run("click Btn_Graph");
        DataManager.Instance.Interval = 0.25f;
        App.run("click Btn_StartStop", "click Btn_Snap");
        Player.run(6f);
        App.run("click Btn_Snap");
        Assert.Contains("Btn_Snapshot [button]\n", App.run("show"));
        App.run("click Btn_StartStop");
        Assert.False(DataManager.Instance.isPlotting);
        Player.run(0.1f);

        Assert.Equal(new[] { "Amb.T (°C)", "IR.T (°C)", "Sound (dB)", "Light (Lux)" }, lineGraphs.Select(g => g.YAxisLabel.text));
        Assert.All(Program.find("GraphScreen").GetComponentsInChildren<GraphContainer>(), c => Assert.Equal("DL-MainPlot", c.GetComponentInChildren<Text>().text));
        int last = DataManager.Instance.GraphDataCount - 1;
        Assert.True(last > 21);
        foreach (LineGraph g in lineGraphs)
        {
            Assert.Equal(last, series(g).pointValues.Last().x);
            Assert.True(series(g).pointValues[0].x > 0);
            Assert.Single(series(g, 1).pointValues);
        }

        App.run("click Btn_Fit");
        Assert.True(axes(lineGraphs[0]).yAxis.AxisMinValue > 0.3f);
        App.run("click Btn_Fit");
        Assert.True(axes(lineGraphs[0]).yAxis.AxisMinValue < 0);

        // back to the start: the first snapshot shows again and the last one leaves
        App.run("down GraphContainer 0 200 200", "move 0 300 200", "move 0 1000 200", "wait 0.3", "up 0", "wait 0.3");
        Assert.All(lineGraphs, g => Assert.Equal(new[] { 0f }, series(g, 1).pointValues.Select(p => p.x)));
    }

    [Fact]
    public void PlotsAgainWithFewerSensorsAndFollowsNewPointsAfterAPan()
    {
        import(60);
        App.run(drag);
        App.pickLogger("DL-MainAgain");
        App.run("click Btn_Graph", "click Btn_StartStop", "wait 0.6", "click Btn_StartStop");
        App.device("DL-NTC_Again", App.adv(7, 23.5f, 0, 0, 0));
        App.scan();
        App.item("DL-NTC_Again").GetComponentInChildren<Toggle>().isOn = true;
        App.run(string.Empty, "click Btn_OK", "click Btn_Graph");
        DataManager.Instance.Interval = 0.25f;
        App.run("click Btn_StartStop", "click Btn_StartStop", "click Btn_StartStop", "wait 3");
        Assert.Equal(DataManager.Instance.GraphDataCount, series(Assert.Single(lineGraphs)).pointValues.Count);
        App.run("wait 4", "click Btn_StartStop");
        Assert.InRange(DataManager.Instance.GraphDataCount, 23, 33);
        Assert.Equal(DataManager.Instance.GraphDataCount - 1, series(lineGraphs[0]).pointValues.Last().x);
        DataManager.Instance.Interval = Util.DEFAULT_SAMPLING_INTERVAL;
    }

    [Fact]
    public void FileOpenedOnGraphScreenPansAndGivesWayToAPlotOfFewerSensors()
    {
        App.pickLogger("DL-MainOpen");
        App.run("click Btn_Graph", "click Btn_StartStop", "wait 1", "click Btn_StartStop");
        DataManager.Instance.readData(App.csv("open.csv", 60, "DL-MainA:Amb.T (°C)", "DL-MainB:Sound (dB)"));
        App.run(drag);
        Assert.True(axes(lineGraphs[0]).xAxis.AxisMaxValue > 20);

        App.device("DL-NTC_Open", App.adv(7, 23.5f, 0, 0, 0));
        App.scan();
        App.item("DL-NTC_Open").GetComponentInChildren<Toggle>().isOn = true;
        App.run(string.Empty, "click Btn_OK", "click Btn_Graph", "click Btn_StartStop", "wait 1.2", "click Btn_StartStop");
        Assert.True(DataManager.Instance.GraphDataCount > 1);
        Assert.Equal(DataManager.Instance.GraphDataCount, series(Assert.Single(lineGraphs)).pointValues.Count);
    }

    [Fact]
    public void SettingsSetIntervalAndDurationWithinTheirRules()
    {
        App.pickLogger("DL-MainSet");
        App.run("click Btn_Graph", "click Btn_Params", "select Interval#2 1", "type Interval 400");
        Assert.Contains("OK [button] disabled", App.run("show"));
        App.run("type Interval 550");
        Assert.Contains("OK [button] disabled", App.run("show"));
        App.run("select Interval#2 2", "type Interval 0.4");
        Assert.Contains("OK [button] disabled", App.run("show"));
        App.run("select Interval#2 1", "type Interval 600", "select Duration#2 1", "type Duration 1");
        Assert.Contains("OK [button]\n", App.run("show"));
        App.run("click Cancel");
        Assert.Equal(0.5f, DataManager.Instance.Interval);

        App.run("click Btn_Params", "select Interval#2 1", "type Interval 600", "select Duration#2 1", "type Duration 1", "click OK");
        Assert.Equal(0.6f, DataManager.Instance.Interval, 3);
        Assert.Equal(1f, DataManager.Instance.Duration);
        App.run("click Btn_StartStop");
        Player.run(1.5f);
        Assert.False(DataManager.Instance.isPlotting);
        Assert.Equal(3, DataManager.Instance.GraphDataCount);
        DataManager.Instance.Interval = Util.DEFAULT_SAMPLING_INTERVAL;
        DataManager.Instance.Duration = Util.DEFAULT_SAMPLING_DURATION;
    }

    [Fact]
    public void GesturesPanZoomHideMergeAndSplit()
    {
        import(60);
        Assert.Equal(20, axes(lineGraphs[0]).xAxis.AxisMaxValue);
        App.run(drag);
        float max = axes(lineGraphs[0]).xAxis.AxisMaxValue;
        Assert.True(max > 20);
        // the first finger lifts and the second, now first in the touch list, drags on
        App.run("down GraphContainer 1 500 200", "down GraphContainer 2 520 200", "up 1", "move 2 400 200", "move 2 200 200", "wait 0.3", "up 2", "wait 0.3");
        Assert.True(axes(lineGraphs[0]).xAxis.AxisMaxValue > max);
        // a third finger is left out of the pinch
        App.run("down GraphContainer 0 500 200", "down GraphContainer 1 600 200", "down GraphContainer 2 700 200", "up 2", "move 0 300 200 1 800 200", "wait 0.3", "up 0", "up 1", "wait 0.3");
        Assert.Equal(10, LineGraph.Range.length);

        App.run("down GraphContainer#2 0 1 1", "up 0", "down GraphContainer#2 0 1 1", "up 0", "wait 0.3");
        Assert.Single(lineGraphs);
        App.run("down GraphContainer 0 1 1", "up 0", "down GraphContainer 0 1 1", "up 0", "wait 0.3");
        Assert.Single(lineGraphs);
        App.run("click Btn_ShowAll");
        Assert.Equal(2, lineGraphs.Length);
        App.run("down GraphContainer#2 0 1 1", "up 0", "down GraphContainer#2 0 1 1", "up 0", "wait 0.3");
        import(60);
        Assert.Contains("Btn_ShowAll [button] disabled", App.run("show"));

        App.run("down GraphContainer 0 500 200", "wait 0.7", "up 0 GraphContainer#2", "wait 0.1");
        GraphContainer merged = Assert.Single(Program.find("GraphScreen").GetComponentsInChildren<GraphContainer>());
        Assert.Equal(2, merged.graphCount());
        App.run("down GraphContainer 0 500 200", "wait 0.7", "move 0 500 -50", "up 0");
        Assert.Equal(new[] { 1, 1 }, Program.find("GraphScreen").GetComponentsInChildren<GraphContainer>().Select(c => c.graphCount()));
    }

    [Fact]
    public void ExportWritesPngOfTheGraph()
    {
        import(30);
        string output = App.run("click Btn_Export", "show");
        string name = Directory.GetFiles(App.Data, "*.png").Select(Path.GetFileName).Single(f => output.Contains("Graph saved as " + f));
        Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, File.ReadAllBytes(Path.Combine(App.Data, name)).Take(8));
        App.run("click Btn_0");
    }

    [Fact]
    public void VisibleRangeStaysWithinTheData()
    {
        import(60);
        VisibleRange r = new VisibleRange(20);
        Assert.True(r.move(-10));
        Assert.Equal(59, r.max);
        Assert.False(r.move(10));
        Assert.Equal(r.half, r.midPoint);
        r.scale(100);
        Assert.Equal(29.5f, r.half);
        r.scale(0.01f);
        Assert.Equal(5, r.half);
    }
}
