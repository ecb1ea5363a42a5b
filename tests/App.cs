using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The one player all tests share: the host's scene started as `dotnet run` starts it, on folders of its own.
static class App
{
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "datalogger-tests-" + Guid.NewGuid().ToString("N"));
    public static readonly string Devices = Path.Combine(Root, "devices");
    public static readonly string StartScreen;

    static App()
    {
        Environment.SetEnvironmentVariable("BLE_DEVICES", Devices);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Root);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Root);
        Directory.CreateDirectory(Devices);
        Scene.build();
        Player.start();
        StartScreen = Program.run("show");
    }

    public static string Data => Util.DataPath;

    // Each command as typed, one frame after each; returns what they print.
    public static string run(params string[] commands)
    {
        return string.Concat(commands.Select(c => { string output = Program.run(c); Player.frame(); return output; }));
    }

    public static string device(string name, params string[] adv)
    {
        string dir = Path.Combine(Devices, name);
        Directory.CreateDirectory(dir);
        File.WriteAllLines(Path.Combine(dir, "adv"), adv);
        return dir;
    }

    public static void goTo(string screen)
    {
        AppManager.Instance.goTo(screen);
    }

    // An advertisement as a device sends it: battery, temperature, IR temperature, sound, light.
    public static string adv(byte battery, float t, float ir, byte db, int lux)
    {
        return Convert.ToBase64String(new[] { battery }.Concat(BitConverter.GetBytes(t)).Concat(BitConverter.GetBytes(ir))
            .Concat(new[] { db }).Concat(BitConverter.GetBytes(lux).Take(3)).ToArray());
    }

    // Every advertising device listed on DataSourceScreen, nothing picked.
    public static void scan()
    {
        goTo("DataSourceScreen");
        Player.run(0.5f);
        run("click Btn_Refresh");
    }

    // The device's item on DataSourceScreen.
    public static DataSourceItemBase item(string name)
    {
        return Program.find("Devices").GetComponentsInChildren<DataSourceItemBase>().First(d => d.Device.DisplayName == name);
    }

    // Picks every sensor of a new logger and goes to MeterScreen.
    public static string pickLogger(string name, int lux = 500)
    {
        string dir = device(name, adv(6, 21.5f, 25, 60, lux));
        scan();
        item(name).GetComponentInChildren<UnityEngine.UI.Toggle>().isOn = true;
        run(string.Empty, "click Btn_OK");
        return dir;
    }

    // A saved file of that many samples, half a second apart, as DataManager.saveData writes them.
    public static string csv(string name, int samples, params string[] columns)
    {
        DateTime t0 = new DateTime(2026, 1, 2, 3, 4, 5);
        File.WriteAllLines(Path.Combine(Data, name), new[] { "Time," + string.Join(",", columns) }
            .Concat(Enumerable.Range(0, samples).Select(i => t0.AddSeconds(i * 0.5).ToString("yyyy/MM/dd HH:mm:ss.fff") + string.Concat(columns.Select(c => "," + (20 + i % 7))))));
        return name;
    }

    public static T find<T>(string name)
    {
        return Program.find(name).GetComponent<T>();
    }
}
