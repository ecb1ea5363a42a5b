using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using Xunit;

public class FileTests
{
    // Plots a logger's four sensors for a moment, with a snapshot.
    static void plot(string name, int lux)
    {
        App.pickLogger(name, lux);
        App.run("click Btn_Graph");
        DataManager.Instance.Interval = 0.1f;
        App.run("click Btn_StartStop");
        UnityEngine.Player.run(0.35f);
        App.run("click Btn_Snap", "click Btn_StartStop");
        DataManager.Instance.Interval = Util.DEFAULT_SAMPLING_INTERVAL;
    }

    static void clickFile(string file, int button, bool open = true)
    {
        if (open)
            App.run("click Btn_Open");
        Program.find("Files").GetComponentsInChildren<InternalFileListItem>().First(i => i.GetComponentInChildren<Text>().text == file).GetComponentsInChildren<Button>()[button].onClick.Invoke();
        App.run(string.Empty);
    }

    [Fact]
    public void TablesShowSamplesAndSnapshots()
    {
        DataManager.Instance.prepareForPlotting(0);
        App.goTo("TableScreen");
        Assert.Contains("Notice \"No data\"", App.run("show"));

        plot("DL-MainTable", 500);
        string shown = App.run("click Btn_Table", "show");
        Assert.Contains("Header [ | Amb.T (°C) | IR.T (°C) | Sound (dB) | Light (Lux)]", shown);
        Assert.DoesNotContain("Notice", shown);
        Assert.Equal(DataManager.Instance.GraphDataCount, Regex.Matches(shown, @"Row \[\d\d:\d\d:\d\d\.\d \| 21\.5 \| 25\.0 \| 60 \| 500\]").Count);
        shown = App.run("click Btn_Snapshot", "show");
        Assert.Contains("SnapshotScreen", shown);
        Assert.Single(Regex.Matches(shown, @"Row \[\d\d:\d\d:\d\d\.\d \| 21\.5 \| 25\.0 \| 60 \| 500\]"));
    }

    [Fact]
    public void SavedFileOpensWithTheSameLabelsTypesAndValues()
    {
        plot("DL-MainSave", 12345);
        string[][] rows = Enumerable.Range(-1, DataManager.Instance.GraphDataCount + 1).Select(i => DataManager.Instance.getRow(i, false, true)).ToArray();
        string start = DataManager.Instance.plottingStartTime.ToString("yyyyMMddHHmmss");
        Assert.Contains($"Name [input \"{start}\"]", App.run("click Btn_Save", "show"));
        App.run("type Name saved", "click OK");
        string[] lines = File.ReadAllLines(Path.Combine(App.Data, "saved.csv"));
        Assert.Equal("Time,DL-MainSave:Amb.T (°C),DL-MainSave:IR.T (°C),DL-MainSave:Sound (dB),DL-MainSave:Light (Lux)", lines[0]);
        Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d\.\d{3},21\.5,25\.0,60,12\.3k$", lines[1]);
        Assert.Equal(rows.Length, lines.Length);

        App.goTo("LandingScreen");
        clickFile("saved.csv", 0);
        Assert.Contains("  GraphScreen\n", App.run("show"));
        Assert.Equal(new[] { "DL-MainSave" }, DataManager.Instance.graphLabels.Distinct());
        Assert.Equal(new[] { SensorType.AmbT, SensorType.IRT, SensorType.dB, SensorType.Lux }, DataManager.Instance.graphTypes);
        Assert.Equal(rows, Enumerable.Range(-1, DataManager.Instance.GraphDataCount + 1).Select(i => DataManager.Instance.getRow(i, false, true)));
        Assert.Equal(4, Program.find("GraphScreen").GetComponentsInChildren<LineGraph>().Length);
    }

    [Fact]
    public void OpenTakesIntervalAndDurationFromTheFile()
    {
        App.csv("halfsecond.csv", 12, "DL-NTC_Open:T (°C)");
        clickFile("halfsecond.csv", 0);
        Assert.Equal(0.5f, DataManager.Instance.Interval);
        Assert.Equal(5.5f, DataManager.Instance.Duration);
        Assert.Contains("Label \"DL-NTC_Open\"", App.run("show"));
        DataManager.Instance.Duration = Util.DEFAULT_SAMPLING_DURATION;
    }

    [Fact]
    public void SavingOverAnExistingFileAsksFirst()
    {
        App.csv("source.csv", 12, "DL-NTC_Over:T (°C)");
        clickFile("source.csv", 0);
        string existing = Path.Combine(App.Data, "exists.csv");
        File.WriteAllText(existing, "old");
        Assert.Contains("already exists, overwrite ?", App.run("click Btn_Save", "type Name exists", "click OK", "show"));
        App.run("click Btn_0", "click Cancel");
        Assert.Equal("old", File.ReadAllText(existing));
        Assert.DoesNotContain("InputDialog", App.run("show"));
        App.run("click Btn_Save", "type Name exists", "click OK", "click Btn_1");
        Assert.StartsWith("Time,DL-NTC_Over:T (°C)", File.ReadAllText(existing));
    }

    [Fact]
    public void DeleteAsksAndListsAgain()
    {
        App.csv("gone.csv", 12, "DL-NTC_Gone:T (°C)");
        clickFile("gone.csv", 1);
        Assert.Contains("Message \"Delete file \"gone.csv\" ? \"", App.run("show"));
        App.run("click Btn_0");
        Assert.True(File.Exists(Path.Combine(App.Data, "gone.csv")));
        clickFile("gone.csv", 1, false);
        App.run("click Btn_1");
        Assert.False(File.Exists(Path.Combine(App.Data, "gone.csv")));
        Assert.DoesNotContain("gone.csv", App.run("show"));
        App.run("click Close");
    }
}
