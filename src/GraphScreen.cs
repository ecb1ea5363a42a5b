/*
 * Runs the graph page: it wires the page's buttons to DataManager and AppManager actions, builds
 * one GraphContainer per data series under itemsParent, and reacts to DataManager events. Data
 * updates either make every LineGraph pull new samples while the count is at most MIN_COUNT, or
 * slide the shared LineGraph.Range toward the end. Plot-state changes rebuild the graphs and
 * switch which buttons are enabled. Pan, zoom, fit, hide and merge requests from the graphs come
 * back through the static Instance, and isFillingGraph and scrollToEnd decide whether the shared
 * range may move. init must run before show, since show reads the buttons map that init fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GraphScreen : ScreenBase
{
    /// <summary>
    /// Sample count up to which graphs are still filling: with 21 or fewer points, each update
    /// pulls data into every LineGraph instead of moving the range.
    /// </summary>
    public static readonly int MIN_COUNT = 21;

    public Transform itemsParent;
    public GameObject prefab;
    /// <summary>
    /// Index 0 is applied to Btn_StartStop while not plotting and index 1 while plotting.
    /// </summary>
    public ColorBlock[] startStopColor = new ColorBlock[2];

    /// <summary>
    /// Buttons keyed by GameObject name and filled in init. Dictionary.Add throws if two child
    /// buttons share a name, and later lookups such as buttons["Btn_ShowAll"] throw if that name
    /// was never found.
    /// </summary>
    private Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    
    /// <summary>
    /// Holds the result of Range.move and Range.scale; while it is true, each data update past
    /// MIN_COUNT moves the range by -1.
    /// </summary>
    private bool scrollToEnd = true;
    /// <summary>
    /// Containers passed to hideGraph, emptied when they are shown again or when the graphs are
    /// cleared.
    /// </summary>
    private List<GraphContainer> hiddenGraphs = new List<GraphContainer>();

    public static GraphScreen Instance { get; private set; }

    public float Width {
        get {
            // Width of this RectTransform multiplied by Util.CanvasScale, which reads 1 until a
            // scale has been set.
            return Util.CanvasScale * (transform as RectTransform).rect.width;
        }
    }

    /// <summary>
    /// True while the data count is at most MIN_COUNT; pan and zoom leave the range alone while it
    /// holds.
    /// </summary>
    public bool isFillingGraph { get; private set; }

    //===================================================================
    public bool FitGraphY { get; private set; }

    //-----------------------------------------------------------------------
    public override void init() {
        Instance = this;

        Button[] childBtns = this.GetComponentsInChildren<Button>();
        foreach (Button b in childBtns) {
            buttons.Add(b.name, b);
            switch (b.name) {
                case "Btn_Snap":
                    // Snap, Fit and Show All start disabled; plot-state changes, show and
                    // hideGraph enable them later.
                    b.interactable = false;
                    b.onClick.AddListener(DataManager.Instance.takeSnapshot);
                    break;
                case "Btn_Fit":
                    b.interactable = false;
                    b.onClick.AddListener(fitGraph);
                    break;
                case "Btn_Params":
                    b.onClick.AddListener(()=> {
                        // The dialog passes an int, and only a positive one applies its values:
                        // param[0] becomes Duration and param[1] becomes Interval.
                        GraphSettingDialog.Show(new Action<int>((int i)=> {
                            if (i > 0) {
                                DataManager.Instance.Interval = GraphSettingDialog.param[1];
                                DataManager.Instance.Duration = GraphSettingDialog.param[0];
                            }
                        }));
                    });
                    break;
                case "Btn_StartStop":
                    b.onClick.AddListener(DataManager.Instance.togglePlotting);
                    break;
                case "Btn_ShowAll":
                    b.interactable = false;
                    b.onClick.AddListener(showAllGraph);
                    break;
                case "Btn_Back":
                    b.onClick.AddListener(AppManager.Instance.goBack);
                    break;
            }
        }

        // Needs the buttons map already filled, because clearGraphs disables Btn_ShowAll.
        clearGraphs();

        isFillingGraph = FitGraphY = false;
        DataManager.onGraphDataUpdated += () => {
            // The assignment inside the test refreshes isFillingGraph on every data event. With 15
            // points it is true and each active LineGraph pulls data; with 30 it is false, and the
            // range moves by -1 only if scrollToEnd is set.
            if (isFillingGraph = DataManager.Instance.GraphDataCount <= MIN_COUNT) {
                foreach (LineGraph g in GetComponentsInChildren<LineGraph>())
                    g.pullNewData();
            }
            else {
                if (scrollToEnd)
                    LineGraph.Range.move(-1f);
            }
        };
        DataManager.onDataSourceChanged += () => {
            clearGraphs();
        };
        DataManager.onSnapshotTaken += () => {
            foreach (LineGraph g in GetComponentsInChildren<LineGraph>())
                g.pullNewSnap();
        };
        DataManager.onPlotStateChanged += (bool b) => {
            if (b) {
                // Starting a plot rebuilds the containers from scratch and returns to filling mode
                // with the view pinned to the end.
                resetGraphs();
                isFillingGraph = scrollToEnd = true;
            }
            buttons["Btn_StartStop"].colors = startStopColor[b ? 1 : 0];
            buttons["Btn_Snap"].interactable = b;
            // Fit stays usable after stopping as long as data remains.
            buttons["Btn_Fit"].interactable = b || DataManager.Instance.DataAvailable;
            buttons["Btn_Params"].interactable = !b;
        };
    }
    
    //-----------------------------------------------------------------------
    public override void show() {
        base.show();
        // Graphs are built only when none exist and imported data is available, so existing
        // children are kept across visits.
        if (itemsParent.childCount == 0 && DataManager.Instance.DataAvailable && DataManager.Instance.dataIsImported) {
            addGraphs();
            buttons["Btn_Fit"].interactable = true;
            buttons["Btn_StartStop"].colors = startStopColor[0];
            isFillingGraph = (DataManager.Instance.GraphDataCount <= MIN_COUNT);
        }
        // may come from meter page with scan on
        buttons["Btn_StartStop"].interactable = (DataManager.Instance.ListenList != null);
    }

    //===================================================================
    public void clearGraphs() {
        FitGraphY = false;
        hiddenGraphs.Clear();
        buttons["Btn_ShowAll"].interactable = false;
        if (itemsParent.childCount > 0) {
            foreach (Transform t in itemsParent) {
                Destroy(t.gameObject);
            }
            // Destroy takes effect later in the frame, so detaching makes childCount read 0 at
            // once, which the check in show relies on.
            itemsParent.DetachChildren();
        }
    }

    //-------------------------------------------------------------
    public void addGraphs() {
        int gc = DataManager.Instance.getDataCount();

        // One container per count returned by getDataCount; SetParent with false keeps the
        // prefab's local layout rather than its world position.
        for (int i = 0; i < gc; i++) {
            GameObject graph = GameObject.Instantiate(prefab);
            graph.transform.SetParent(itemsParent, false);
            GraphContainer c = graph.GetComponent<GraphContainer>();
            c.initGraph(null);
        }
    }

    //-------------------------------------------------------------
    public void resetGraphs() {
        clearGraphs();
        addGraphs();
    }

    //-----------------------------------------------------------------------
    public void fitGraph() {
        FitGraphY = !FitGraphY;
        // The true argument includes inactive objects, so hidden graphs are refitted too.
        foreach (LineGraph g in GetComponentsInChildren<LineGraph>(true))
            g.NeedUpdateGraphY = true;
    }

    //-----------------------------------------------------------------------
    public bool hideGraph(GraphContainer gc) {
        // GetComponentsInChildren skips inactive objects by default; when only one container is
        // found, the request is refused with false.
        if (GetComponentsInChildren<GraphContainer>().Length == 1)
            return false;

        hiddenGraphs.Add(gc);
        // Enables Show All and returns the assigned true.
        return buttons["Btn_ShowAll"].interactable=true;
    }

    //-----------------------------------------------------------------------
    public void showAllGraph() {
        foreach (GraphContainer gc in hiddenGraphs)
            gc.unhide();
        hiddenGraphs.Clear();
        buttons["Btn_ShowAll"].interactable = false;
    }

    //-----------------------------------------------------------------------
    public void onGraphMerge(PointerEventData e, GraphContainer b) {
        GameObject target = e.pointerCurrentRaycast.gameObject;
        // Finds the container under the pointer by searching upward from the raycast hit. Nothing
        // happens when the pointer is over no container or over b itself.
        GraphContainer a = target == null ? null : target.GetComponentInParent<GraphContainer>();
        if (a == null || a == b)
            return;
        // b's LineGraph is handed to a before b is destroyed.
        a.addLineGraph(b.getLineGraph());
        Destroy(b.gameObject);
    }

    //-----------------------------------------------------------------------
    public void onGraphPan(float f) {
        // While filling, the range stays put, but the graphs still redo their Y scale.
        if (!isFillingGraph)
            scrollToEnd = LineGraph.Range.move(f);

        foreach (LineGraph g in GetComponentsInChildren<LineGraph>())
            g.NeedUpdateGraphY = true;
    }

    //-----------------------------------------------------------------------
    public void onGraphZoom(float f) {
        if (!isFillingGraph)
            scrollToEnd = LineGraph.Range.scale(f);

        foreach (LineGraph g in GetComponentsInChildren<LineGraph>())
            g.NeedUpdateGraphY = true;
    }
}
