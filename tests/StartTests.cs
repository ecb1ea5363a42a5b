using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartsOnLandingWithDataButtonsDisabled()
    {
        Assert.StartsWith("Canvas\n  LandingScreen\n    Btn_Start [button]", App.StartScreen.Replace("\r", ""));
        foreach (string b in new[] { "Btn_Meter", "Btn_Graph", "Btn_Table", "Btn_Snapshot", "Btn_Save" })
            Assert.Contains(b + " [button] disabled", App.StartScreen);
    }

    [Fact]
    public void MovesBetweenScreensAndBack()
    {
        App.goTo("LandingScreen");
        App.run("click Btn_Start");
        Assert.Contains("  DataSourceScreen\n", App.run("show"));
        App.run("click Btn_Setting");
        Assert.Contains("  SettingScreen\n", App.run("show"));
        Assert.False(AppManager.Instance.goTo("SettingScreen"));
        App.run("click Btn_Back");
        Assert.Contains("  DataSourceScreen\n", App.run("show"));
        App.run("click Btn_Back");
        Assert.Contains("  LandingScreen\n", App.run("show"));
    }

    [Fact]
    public void OpenListsSavedCsvFilesOnly()
    {
        File.WriteAllText(Path.Combine(App.Data, "listed.csv"), "Time\n");
        File.WriteAllText(Path.Combine(App.Data, "unlisted.txt"), "x");
        App.run("click Btn_Open");
        string shown = App.run("show");
        Assert.Contains("FileName \"listed.csv\"", shown);
        Assert.DoesNotContain("unlisted.txt", shown);
        App.run("click Close");
        Assert.DoesNotContain("InternalFileListDialog", App.run("show"));
    }

    [Fact]
    public void LanguageFileGivesLabels()
    {
        Directory.CreateDirectory(Path.Combine(App.Root, "XML"));
        File.WriteAllText(Path.Combine(App.Root, "XML", "xx.xml"), "<lang><labels><label name=\"Title\">Titre</label></labels></lang>");
        MultiLangManager.Instance.setLanguage("xx");
        Assert.Equal("Titre", MultiLangManager.Instance.getString("Title"));
        Assert.Equal("err", MultiLangManager.Instance.getString("Other"));

        GameObject label = new GameObject("Title");
        Text text = label.AddComponent<Text>();
        label.AddComponent<MultiLangString>().updateMultiLangString();
        Assert.Equal("Titre", text.text);
    }
}
