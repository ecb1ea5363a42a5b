using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DeviceTests
{
    [Fact]
    public void ScanListsLoggersAndProbesStrongestFirstUntilTheyStop()
    {
        File.WriteAllText(Path.Combine(App.device("DL-MainScan", App.adv(4, 20, 20, 60, 100)), "rssi"), "-70");
        File.WriteAllText(Path.Combine(App.device("DL-NTC_Scan", App.adv(9, 20, 20, 60, 100)), "rssi"), "-30");
        App.device("OtherScan", App.adv(9, 20, 20, 60, 100));
        App.scan();
        string shown = App.run("show");
        int probe = shown.IndexOf("Battery [battery9]\n        Name \"DL-NTC_Scan\"");
        Assert.True(probe >= 0 && shown.IndexOf("Battery [battery4]\n        Name \"DL-MainScan\"") > probe);
        Assert.DoesNotContain("OtherScan", shown);

        File.Delete(Path.Combine(App.Devices, "DL-NTC_Scan", "adv"));
        Player.run(20.5f);
        App.run("click Btn_Refresh");
        shown = App.run("show");
        Assert.DoesNotContain("DL-NTC_Scan", shown);
        Assert.Contains("DL-MainScan", shown);
    }

    [Fact]
    public void PicksNeverMoreThanFourSensors()
    {
        App.device("DL-MainPick", App.adv(5, 20, 20, 60, 100));
        App.device("DL-NTC_Pick", App.adv(5, 20, 20, 60, 100));
        App.scan();
        Toggle[] logger = App.item("DL-MainPick").GetComponentsInChildren<Toggle>(true);
        Toggle probe = App.item("DL-NTC_Pick").GetComponentInChildren<Toggle>();
        Assert.Contains("Btn_OK [button] disabled", App.run("show"));

        probe.isOn = true;
        logger[0].isOn = true;
        Assert.False(logger[0].isOn);
        Player.frame();
        Assert.DoesNotContain("Btn_OK [button] disabled", App.run("show"));

        probe.isOn = false;
        logger[0].isOn = true;
        Assert.All(logger, t => Assert.True(t.isOn));
        logger[1].isOn = false;
        Assert.True(logger[0].isOn);
        Assert.Equal(Color.gray, logger[0].GetComponentsInChildren<Image>()[1].color);
        probe.isOn = true;
        logger[1].isOn = true;
        Assert.False(logger[1].isOn);

        App.run("click Btn_OK");
        string shown = App.run("show");
        Assert.Contains("Header \"DL-NTC_Pick - Temperature (°C)\"", shown);
        Assert.Contains("Header \"DL-MainPick - Light intensity (Lux)\"", shown);
        Assert.DoesNotContain("DL-MainPick - Ambient", shown);
    }

    [Fact]
    public void MetersFollowAdvertisementsAndTheirSettings()
    {
        string dir = App.pickLogger("DL-MainMeter", 12345);
        Assert.Equal(new[] { "21.5", "25.0", "60", "12.3k" }, Program.find("Meters").GetComponentsInChildren<MeterListItem>().Select(m => m.GetComponentsInChildren<Text>()[1].text));
        Assert.Contains("Header \"DL-MainMeter - Ambient temperature (°C)\"", App.run("show"));
        float needle = Program.find("Needle").transform.eulerAngles.z;

        File.WriteAllText(Path.Combine(dir, "adv"), App.adv(6, 40, 25, 60, 12345));
        Player.run(0.5f);
        Assert.Equal("40.0", App.find<Text>("Reading").text);
        Assert.NotEqual(needle, Program.find("Needle").transform.eulerAngles.z);

        App.run("click Btn_Header", "toggle Style3", "toggle HideReading", "click OK");
        Assert.Equal("meter3", App.find<Image>("Meter").sprite.name);
        Assert.Equal(3, Program.find("Meters").GetComponentsInChildren<Text>().Count(t => t.name == "Reading"));
        App.run("click Btn_Header", "toggle Style3", "click OK");
        Assert.Equal("meter3", App.find<Image>("Meter").sprite.name);
        App.run("click Btn_Header", "toggle Style5", "toggle HideReading", "click Cancel");
        Assert.Equal("meter3", App.find<Image>("Meter").sprite.name);

        App.run("down Meter#2 0 100 100", "down Meter#2 1 200 200", "move 0 50 50 1 250 250", "up 0", "up 1");
        Assert.Single(Program.find("Meters").GetComponentsInChildren<MeterListItem>());
        App.run("down Meter 0 50 50", "down Meter 1 250 250", "move 0 100 100 1 200 200", "up 0", "up 1");
        Assert.Equal(4, Program.find("Meters").GetComponentsInChildren<MeterListItem>().Length);

        App.run("down Meter#4 0 10 10", "up 0");
        Assert.Equal(1, Program.find("Meters").GetComponentsInChildren<MeterListItem>()[3].visibility);
    }

    [Fact]
    public void AdvertisementDecodesIntoEachSensorsReading()
    {
        BluetoothDevice d = new BluetoothDevice("x", "DL-NTC_Decode", -1, Convert.FromBase64String(App.adv(7, 21.5f, -3, 88, 70000)));
        Assert.Equal(7, d.BatteryLevel);
        Assert.Equal("21.5", d.getData(SensorType.AmbT).ValueString);
        Assert.Equal("21.5", d.getData(SensorType.Other).ValueString);
        Assert.Equal("0.0", d.getData(SensorType.IRT).ValueString);
        Assert.Equal("88", d.getData(SensorType.dB).ValueString);
        Assert.Equal("70.0k", d.getData(SensorType.Lux).ValueString);
        Assert.True(d.IsProbe && !d.HasData);
    }
}
