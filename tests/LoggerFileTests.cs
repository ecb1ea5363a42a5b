using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LoggerFileTests
{
    static string logger(string name)
    {
        string dir = App.device(name, App.adv(6, 20, 25, 60, 500));
        File.WriteAllText(Path.Combine(dir, "20251231235958.txt"), "2025/12/31 23:59:58 21.5 22.0 61 15000\n2025/12/31 23:59:59 21.6 22.1 62 1300\n");
        File.WriteAllText(Path.Combine(dir, "20250102030405.txt"), "2025/01/02 03:04:05 30.5\n2025/01/02 03:04:06 31.0\n");
        App.scan();
        App.item(name).btnData.onClick.Invoke();
        Assert.Contains("LoadingDialog", App.run("show"));
        Player.run(0.2f);
        return dir;
    }

    [Fact]
    public void ListsTheLoggersFilesAndImportsOne()
    {
        string dir = logger("DL-MainFiles");
        string shown = App.run("show");
        Assert.Contains("Header \"DL-MainFiles\"", shown);
        Assert.True(shown.IndexOf("FileName \"20250102030405\"") < shown.IndexOf("FileName \"20251231235958\""));

        Assert.Contains($"Message \"File Name: 20251231235958\n\nFile Size: {new System.IO.FileInfo(Path.Combine(dir, "20251231235958.txt")).Length} bytes\"", App.run("click File#2", "show"));
        App.run("click Btn_1");
        Player.run(0.3f);
        Assert.Null(BluetoothManager.Instance.connected);
        Assert.Contains("  GraphScreen\n", App.run("show"));
        Assert.Equal(new[] { "DL-MainFiles" }, DataManager.Instance.graphLabels.Distinct());
        Assert.Equal(new[] { SensorType.AmbT, SensorType.IRT, SensorType.dB, SensorType.Lux }, DataManager.Instance.graphTypes);
        Assert.Equal(new[] { "23:59:59.0", "21.6", "22.1", "62", "1300" }, DataManager.Instance.getRow(1));

        logger("DL-MainFiles");
        App.run("click File", "click Btn_1");
        Player.run(0.3f);
        Assert.Equal(new[] { SensorType.Other }, DataManager.Instance.graphTypes);
        Assert.Equal(new[] { "03:04:06.0", "31.0" }, DataManager.Instance.getRow(1));

        // a file gone from the logger since it was listed: the logger answers ERRS
        File.Delete(Path.Combine(logger("DL-MainFiles"), "20250102030405.txt"));
        App.run("click File", "click Btn_1");
        Player.run(0.3f);
        Assert.Null(BluetoothManager.Instance.connected);
        LoadingDialog.Hide(); // ERRS leaves it up
    }

    [Fact]
    public void DeletesAFileFromTheLoggerAfterAsking()
    {
        string dir = logger("DL-MainDelete");
        App.run("click File", "click Btn_2", "click Btn_0");
        Assert.Contains("File Name: 20250102030405", App.run("show"));
        App.run("click Btn_2", "click Btn_1");
        Player.run(0.3f);
        Assert.False(File.Exists(Path.Combine(dir, "20250102030405.txt")));
        Assert.True(File.Exists(Path.Combine(dir, "20251231235958.txt")));
        Assert.Null(BluetoothManager.Instance.connected);
        Assert.EndsWith("  Dialogs\n", App.run("show"));

        logger("DL-MainDelete");
        Assert.NotNull(BluetoothManager.Instance.connected);
        App.run("click Close");
        Assert.Null(BluetoothManager.Instance.connected);
    }
}
