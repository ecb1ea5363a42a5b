// The engine's part: builds in code what the scripts look up, bind or have wired in the inspector
// (no scene file; blank sprites for art) and registers the prefabs that Resources.Load finds.
using System;
using System.Linq;
using Tacticsoft;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Root of the UI tree that Program's show and find walk. It stays null until build has run.
    /// </summary>
    public static GameObject canvas;

    public static void build()
    {
        // Prefabs are registered before any script object is built, so the registry is complete
        // before any of their code can run.
        registerPrefabs();
        // The managers form their own root outside the canvas, so show and find never list or
        // reach them.
        Player.build(() => {
            GameObject managers = obj("Managers", null);
            managers.AddComponent<DataManager>();
            managers.AddComponent<BluetoothManager>();
            managers.AddComponent<MultiLangManager>();
            return managers;
        });
        canvas = Player.build(buildCanvas);
    }

    static GameObject buildCanvas()
    {
        GameObject c = obj("Canvas", null, Screen.width, Screen.height);
        // AppManager's Start collects the ScreenBase components under this object depth first and
        // shows the first one. The landing screen must therefore stay the first screen built here.
        c.AddComponent<AppManager>();

        // Only this button gets a label text. The buttons made by buttons get no label child.
        button("Btn_Start", screen<LandingScreen>(c, "LandingScreen").gameObject, null, "Start");

        DataSourceScreen dataSource = screen<DataSourceScreen>(c, "DataSourceScreen");
        buttons(dataSource.gameObject, "Btn_Back", "Btn_Refresh", "Btn_OK");
        dataSource.itemsParent = obj("Devices", dataSource.gameObject).transform;

        MeterScreen meters = screen<MeterScreen>(c, "MeterScreen");
        buttons(meters.gameObject, "Btn_Back", "Btn_Snap");
        meters.itemsParent = obj("Meters", meters.gameObject).transform;
        // The meter, graph and row templates are prefabs: each is built once, left inactive, and
        // Instantiate makes copies of it through its build function.
        meters.meterPrefab = GameObject.prefab(meterItem);

        GraphScreen graphs = screen<GraphScreen>(c, "GraphScreen");
        buttons(graphs.gameObject, "Btn_Back", "Btn_StartStop", "Btn_Snap", "Btn_Fit", "Btn_Params", "Btn_ShowAll");
        graphs.itemsParent = obj("Graphs", graphs.gameObject).transform;
        GameObject lineGraphPrefab = GameObject.prefab(lineGraph);
        // Every graph container made from this prefab gets the same line graph prefab, which is
        // built once above and captured by the lambda.
        graphs.prefab = GameObject.prefab(() => graphContainer(lineGraphPrefab));

        TableScreen table = screen<TableScreen>(c, "TableScreen");
        table.content = obj("Content", table.gameObject).transform;
        // The "No data" notice and the table sit side by side under Content. The header is an
        // ordinary TableRow, built before the TableView.
        text("Notice", table.content.gameObject, "No data");
        GameObject tableObj = obj("Table", table.content.gameObject);
        tableRow("Header", tableObj);
        table.tableView = add<TableView>("TableView", tableObj);
        // The row template has no parent. GetComponent takes its TableRow, so the screen holds the
        // component rather than the object.
        table.prefab = GameObject.prefab(() => tableRow("Row", null)).GetComponent<TableRow>();
        buttons(table.gameObject, "Btn_Download", "Btn_Back");

        SnapScreen snapshots = screen<SnapScreen>(c, "SnapshotScreen");
        tableRow("Header", snapshots.gameObject);
        snapshots.tableView = add<TableView>("TableView", snapshots.gameObject);
        // The snapshot screen shares the table screen's row prefab instead of building its own.
        snapshots.prefab = table.prefab;
        buttons(snapshots.gameObject, "Btn_Download", "Btn_Back");

        buttons(screen<SettingScreen>(c, "SettingScreen").gameObject, "Btn_Back", "Btn_Schedule");

        GameObject navigation = obj("Navigation", c);
        navigation.AddComponent<NavigationManager>();
        // These eight buttons get no listeners here.
        buttons(navigation, "Btn_DataSource", "Btn_Save", "Btn_Open", "Btn_Meter", "Btn_Graph", "Btn_Table", "Btn_Snapshot", "Btn_Setting");

        GameObject dialogs = obj("Dialogs", c);
        // UiDialog.Show parents each opened dialog under DialogManager.Instance's transform. This
        // object's Image starts disabled.
        dialogs.AddComponent<Image>().enabled = false;
        dialogs.AddComponent<DialogManager>();
        return c;
    }

    static void registerPrefabs()
    {
        // In the logger item, the "All" toggle calls onTogglePressed(0), the four sensor toggles
        // under Lower call it with 1 to 4, and the arrow button calls hideShowLower.
        prefab("DataSourceListItem_Logger", () => {
            GameObject go = obj("Logger", null);
            DataSourceItemLogger item = deviceItem<DataSourceItemLogger>(go);
            item.btnData = button("Btn_Data", go);
            // Btn_Data starts non-interactable, so Program refuses a click on it as disabled until
            // something makes it interactable again.
            item.btnData.interactable = false;
            Toggle all = toggle("All", go, b => item.onTogglePressed(0));
            add<Image>("Background", all.gameObject);
            add<Image>("Checkmark", all.gameObject);
            item.imageArrow = add<Image>("Arrow", button("Btn_Arrow", go, item.hideShowLower).gameObject);
            item.lower = obj("Lower", go);
            string[] sensors = { "Ambient", "IR", "Sound", "Light" };
            for (int i = 0; i < sensors.Length; i++)
            {
                // Makes a fresh copy on each pass. If the lambdas captured i itself, they would
                // all see its final value of 4 and call onTogglePressed(5) instead of 1 to 4.
                int idx = i + 1;
                toggle(sensors[i], item.lower, b => item.onTogglePressed(idx));
            }
            // Lower is hidden after its toggles exist, so find and show skip the sensor toggles
            // until Lower is activated again.
            item.lower.SetActive(false);
            return go;
        });
        prefab("DataSourceListItem_Probe", () => {
            GameObject go = obj("Probe", null);
            DataSourceItemProbe item = deviceItem<DataSourceItemProbe>(go);
            toggle("Temperature", go, b => item.onTogglePressed());
            return go;
        });
        prefab("MeterSettingDialog", () => {
            GameObject go = obj("MeterSettingDialog", null);
            MeterSettingDialog dialog = go.AddComponent<MeterSettingDialog>();
            text("Title", go);
            toggle("HideMeter", go, b => dialog.triggerMeters());
            toggle("HideReading", go);
            GameObject styles = obj("Styles", go);
            ToggleGroup group = styles.AddComponent<ToggleGroup>();
            // Six style toggles share one ToggleGroup, and each holds four Image children.
            for (int i = 0; i < 6; i++)
            {
                Toggle style = toggle("Style" + i, styles);
                style.group = group;
                for (int k = 0; k < 4; k++)
                    add<Image>("Image", style.gameObject);
            }
            // Cancel and OK pass false and true to the same handler.
            button("Cancel", go, () => dialog.onButtonPressed(false));
            button("OK", go, () => dialog.onButtonPressed(true));
            return go;
        });
        prefab("GraphSettingDialog", () => {
            GameObject go = dialog<GraphSettingDialog>("GraphSettingDialog");
            foreach (string row in new[] { "Duration", "Interval" })
            {
                GameObject r = obj(row + "Row", go);
                add<InputField>(row, r);
                add<Dropdown>(row, r);
            }
            buttons(obj("Buttons", go), "Cancel", "OK");
            return go;
        });
        prefab("MessageDialog", () => {
            GameObject go = dialog<MessageDialog>("MessageDialog");
            text("Message", go);
            GameObject row = obj("Buttons", go);
            // Makes three buttons, Btn_0 to Btn_2, each with an empty label text.
            for (int i = 0; i < 3; i++)
                button("Btn_" + i, row, null, string.Empty);
            return go;
        });
        prefab("InputDialog", () => {
            GameObject go = dialog<InputDialog>("InputDialog");
            // The dialog helper already added the InputDialog component; its header, instruction
            // and input field are assigned here.
            InputDialog dialog = go.GetComponent<InputDialog>();
            dialog.header = text("Header", go);
            dialog.inst = text("Instruction", go);
            dialog.ifld = add<InputField>("Name", go);
            buttons(obj("Buttons", go), "Cancel", "OK");
            return go;
        });
        prefab("LoadingDialog", () => {
            GameObject go = dialog<LoadingDialog>("LoadingDialog");
            text("Message", go, "Loading...");
            return go;
        });
        prefab("InternalFileListDialog", () => {
            GameObject go = dialog<InternalFileListDialog>("InternalFileListDialog");
            go.GetComponent<InternalFileListDialog>().container = fileList(go);
            return go;
        });
        prefab("InternalFileListItem", () => {
            GameObject go = obj("File", null);
            go.AddComponent<InternalFileListItem>();
            text("FileName", go);
            buttons(go, "Open", "Delete");
            return go;
        });
        prefab("FileListDialog", () => {
            GameObject go = dialog<FileListDialog>("FileListDialog");
            go.GetComponent<FileListDialog>().container = fileList(go);
            return go;
        });
        prefab("FileListItem", () => {
            // The file item is itself a Button, with FileListItem and the name text on the same
            // object.
            Button b = button("File", null);
            b.gameObject.AddComponent<FileListItem>();
            text("FileName", b.gameObject);
            return b.gameObject;
        });
        prefab("DeviceListDialog", () => {
            GameObject go = dialog<DeviceListDialog>("DeviceListDialog");
            button("Start", go, null, string.Empty);
            button("End", go, null, string.Empty);
            buttons(go, "Cancel", "OK");
            // Interval starts non-interactable, so Program refuses "type Interval ..." on it as
            // disabled.
            add<InputField>("Interval", go).interactable = false;
            add<Dropdown>("Unit", go);
            go.GetComponent<DeviceListDialog>().container = obj("Devices", go).transform;
            return go;
        });
        prefab("DeviceListDialogItem", () => {
            GameObject go = obj("Device", null);
            text("Name", go);
            toggle("Pick", go);
            return go;
        });
        prefab("DateTimeDialog", () => {
            GameObject go = dialog<DateTimeDialog>("DateTimeDialog");
            foreach (string field in new[] { "Year", "Month", "Day", "Hour", "Minute", "Second" })
                add<InputField>(field, go);
            buttons(go, "Cancel", "OK");
            return go;
        });
    }

    static GameObject meterItem()
    {
        GameObject go = obj("MeterItem", null);
        MeterListItem item = go.AddComponent<MeterListItem>();
        MeterGestures gestures = go.AddComponent<MeterGestures>();
        // Pinching out and in switches the item's fullscreen on and off, and a tap toggles its
        // visibility.
        gestures.onPinchOut.AddListener(() => item.toggleFullscreen(true));
        gestures.onPinchIn.AddListener(() => item.toggleFullscreen(false));
        gestures.onTap.AddListener(item.toggleVisibility);
        text("Header", button("Btn_Header", go, item.onHeaderPressed).gameObject);
        GameObject body = obj("Body", go);
        body.AddComponent<AspectRatioFitter>();
        GameObject meter = obj("Meter", body);
        meter.AddComponent<Image>();
        meter.AddComponent<AspectRatioFitter>();
        // The meter gets 24 blank sprites, named meter0 to meter23, as its backgrounds.
        meter.AddComponent<Meter>().backgrounds = sprites("meter", 24);
        foreach (string kind in new[] { "Radial", "Vertical", "Bar" })
            obj("Needle", obj(kind, meter));
        GameObject panel = obj("Panel", body);
        panel.AddComponent<AspectRatioFitter>();
        text("Reading", panel);
        text("Unit", panel);
        return go;
    }

    static GameObject graphContainer(GameObject lineGraphPrefab)
    {
        // The container has a fixed 1000 by 400 size, the same as the line graph prefab it is
        // given.
        GameObject go = obj("GraphContainer", null, 1000, 400);
        GraphContainer container = go.AddComponent<GraphContainer>();
        go.AddComponent<GraphGesture>();
        text("Label", go);
        container.bgs = obj("Backgrounds", go).transform;
        container.graphs = obj("Graphs", go).transform;
        container.xAxis = obj("XAxis", go).transform;
        container.overlay = obj("Overlay", go).transform;
        text("Message", container.overlay.gameObject);
        // The overlay and its Message start hidden.
        container.overlay.gameObject.SetActive(false);
        container.prefab = lineGraphPrefab;
        button("Btn_Export", go, container.exportImage);
        return go;
    }

    static GameObject lineGraph()
    {
        GameObject go = obj("LineGraph", null, 1000, 400);
        go.AddComponent<WMG_Axis_Graph>();
        LineGraph graph = go.AddComponent<LineGraph>();
        // prefab and prefab2 are the same tick prefab. Each tick holds a mark image, a line image
        // and a label.
        graph.prefab = graph.prefab2 = GameObject.prefab(() => {
            GameObject tick = obj("Tick", null);
            add<Image>("Mark", tick);
            add<Image>("Line", tick);
            text("Label", tick);
            return tick;
        });
        GameObject axis = obj("YAxis", go);
        axis.AddComponent<Image>();
        graph.YAxisLabel = text("YAxisLabel", axis);
        graph.YAxisMarks = obj("YAxisMarks", axis).transform;
        return go;
    }

    static GameObject tableRow(string name, GameObject parent)
    {
        // A row is as wide as the screen and 40 high. It has five Cell children, each holding one
        // Text named Text, and describe joins those five texts with " | ".
        GameObject go = obj(name, parent, Screen.width, 40);
        go.AddComponent<TableRow>();
        for (int i = 0; i < 5; i++)
            text("Text", obj("Cell", go));
        return go;
    }

    // header, close button and the files' container
    static Transform fileList(GameObject go)
    {
        // Used by both file list dialogs. The returned Files transform becomes the dialog's
        // container.
        text("Header", go);
        button("Close", go);
        return obj("Files", go).transform;
    }

    static T deviceItem<T>(GameObject go) where T : DataSourceItemBase, new()
    {
        T item = go.AddComponent<T>();
        // Gives the item eleven blank battery sprites, named battery0 to battery10.
        item.batteryImages = sprites("battery", 11);
        item.imageBattery = add<Image>("Battery", go);
        item.deviceName = text("Name", go);
        return item;
    }

    static GameObject obj(string name, GameObject parent, float width = 0, float height = 0)
    {
        // Parents without keeping the world position and sets the size, which is 0 by 0 unless
        // given. A null parent makes a root object. The cast holds because every GameObject here
        // is created with a RectTransform.
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        (go.transform as RectTransform).sizeDelta = new Vector2(width, height);
        return go;
    }

    static T add<T>(string name, GameObject parent) where T : Component, new()
    {
        // Each component gets its own new child object, named by name.
        return obj(name, parent).AddComponent<T>();
    }

    static T screen<T>(GameObject canvas, string name) where T : ScreenBase, new()
    {
        // Makes a full-screen child of the canvas.
        return obj(name, canvas, Screen.width, Screen.height).AddComponent<T>();
    }

    static GameObject dialog<T>(string name) where T : UiDialog, new()
    {
        // Dialogs are built as roots, since they are only registered as prefabs and later opened
        // by UiDialog.Show.
        return add<T>(name, null).gameObject;
    }

    static Text text(string name, GameObject parent, string s = "")
    {
        Text t = add<Text>(name, parent);
        t.text = s;
        return t;
    }

    static Button button(string name, GameObject parent, UnityAction onClick = null, string label = null)
    {
        // A listener is added only when one is given. A label child is made for any non-null
        // label, even an empty one.
        Button b = add<Button>(name, parent);
        if (onClick != null)
            b.onClick.AddListener(onClick);
        if (label != null)
            text("Label", b.gameObject, label);
        return b;
    }

    static void buttons(GameObject parent, params string[] names)
    {
        foreach (string name in names)
            button(name, parent);
    }

    static Toggle toggle(string name, GameObject parent, UnityAction<bool> onValueChanged = null)
    {
        Toggle t = add<Toggle>(name, parent);
        if (onValueChanged != null)
            t.onValueChanged.AddListener(onValueChanged);
        return t;
    }

    static Sprite[] sprites(string name, int count)
    {
        // sprites("battery", 11) gives eleven sprites named battery0 to battery10, with no image.
        return Enumerable.Range(0, count).Select(i => new Sprite { name = name + i }).ToArray();
    }

    static void prefab(string name, Func<GameObject> build)
    {
        // The "Prefabs/" key matches UiDialog.Show, which loads "Prefabs/" plus the dialog's name.
        Resources.prefabs["Prefabs/" + name] = GameObject.prefab(build);
    }
}
