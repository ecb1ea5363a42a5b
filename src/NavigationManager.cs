/*
 * Navigation bar that wires its buttons by name in Start and then, every frame, recomputes which
 * of them are interactable from DataManager state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NavigationManager : MonoBehaviour
{
    /// <summary>
    /// Holds the buttons whose interactable state Update recomputes: Save, Meter, Graph, Table and
    /// Snapshot. The rest keep whatever state they already have.
    /// </summary>
    private List<Button> buttons = new List<Button>();

    public static NavigationManager Instance { get; private set; }

    private void Awake() {
        Instance = this;
    }

    private void Start() {
        // Buttons are matched by GameObject name, so a button with any other name gets no listener
        // and is not tracked.
        Button[] childBtns = this.GetComponentsInChildren<Button>();
        foreach (Button b in childBtns) {
            switch (b.name) {
                case "Btn_DataSource":
                    b.onClick.AddListener(() => {
                        AppManager.Instance.goTo("DataSourceScreen");
                    });
                    break;
                case "Btn_Save":
                    // Save is not disabled here; Update sets its state on the first frame.
                    buttons.Add(b);
                    b.onClick.AddListener(() => {
                        DataManager.Instance.saveData();
                    });
                    break;
                case "Btn_Open":
                    b.onClick.AddListener(() => {
                        // Opens the internal file list dialog titled "Open File", with a null
                        // second argument.
                        InternalFileListDialog.Show("Open File", null);
                    });
                    break;
                case "Btn_Meter":
                    buttons.Add(b);
                    // Meter, Graph, Table and Snapshot start disabled until Update's checks pass.
                    b.interactable = false;
                    b.onClick.AddListener(() => {
                        AppManager.Instance.goTo("MeterScreen");
                    });
                    break;
                case "Btn_Graph":
                    buttons.Add(b);
                    b.interactable = false;
                    b.onClick.AddListener(() => {
                        AppManager.Instance.goTo("GraphScreen");
                    });
                    break;
                case "Btn_Table":
                    buttons.Add(b);
                    b.interactable = false;
                    b.onClick.AddListener(() => {
                        AppManager.Instance.goTo("TableScreen");
                    });
                    break;
                case "Btn_Snapshot":
                    buttons.Add(b);
                    b.interactable = false;
                    b.onClick.AddListener(() => {
                        AppManager.Instance.goTo("SnapshotScreen");
                    });
                    break;
                case "Btn_Setting":
                    b.onClick.AddListener(() => {
                        AppManager.Instance.goTo("SettingScreen");
                    });
                    break;
            }
        }
    }

    // Update is called once per frame
    private void Update() {
        // Runs every frame, so a change in DataManager shows on these buttons within one frame
        // without any screen having to notify this bar.
        foreach (Button b in buttons) {
            switch (b.name) {
                case "Btn_Save":
                    // enabled only after data is available
                    b.interactable = (DataManager.Instance.DataAvailable && !DataManager.Instance.isPlotting);
                    break;
                case "Btn_Open":
                    b.interactable = !DataManager.Instance.isPlotting;
                    break;
                case "Btn_Meter":
                    // must be in scan mode
                    b.interactable = (DataManager.Instance.ListenList != null);
                    break;
                case "Btn_Graph":
                    // must have graph data to enable 
                    b.interactable = (DataManager.Instance.DataAvailable || (DataManager.Instance.ListenList != null && DataManager.Instance.ListenList.Count > 0));
                    break;
                case "Btn_Table":
                    // must have graph data to enable 
                    b.interactable = DataManager.Instance.DataAvailable;
                    break;
                case "Btn_Snapshot":
                    b.interactable = DataManager.Instance.hasSnapshots;
                    break;
                default:
                    break;
            }
        }
    }
}
