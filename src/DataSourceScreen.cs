/*
 * Lists the Bluetooth devices as selectable rows, using a probe or logger prefab for each device,
 * and turns the chosen ones into the listen list. init wires the buttons and loads the prefabs,
 * and show rebuilds the rows. Update enables confirm while DataSourceItemBase.DataSourceSum is
 * above zero. Confirm gathers each row's listen info, then moves to the meter screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DataSourceScreen : ScreenBase
{
    public Transform itemsParent;

    private Button btnConfirm;
    private GameObject prefabLogger, prefabProbe;

    //===================================================================
    public override void init() {
        Button[] childBtns = this.GetComponentsInChildren<Button>();
        foreach (Button b in childBtns) {
            switch (b.name) {
                case "Btn_OK":
                    btnConfirm = b;
                    // Confirm starts disabled and Update turns it back on from the shared counter.
                    // Update relies on init having set btnConfirm.
                    b.interactable = false;
                    b.onClick.AddListener(onConfirmSelection);
                    break;
                case "Btn_Refresh":
                    b.onClick.AddListener(reloadDeviceList);
                    break;
                case "Btn_Back":
                    b.onClick.AddListener(AppManager.Instance.goBack);
                    break;
            }
        }
        prefabProbe = Resources.Load("Prefabs/DataSourceListItem_Probe") as GameObject;
        prefabLogger = Resources.Load("Prefabs/DataSourceListItem_Logger") as GameObject;
    }



    //-----------------------------------------------------------------------
    // Update is called once per frame
    void Update() {
        btnConfirm.interactable = (DataSourceItemBase.DataSourceSum > 0);
    }

    //-----------------------------------------------------------------------
    public override void show() {
        base.show();
        reloadDeviceList();
    }

    //-----------------------------------------------------------------------
    private void reloadDeviceList() {
        if (itemsParent.childCount > 0) {
            foreach (Transform t in itemsParent) {
                Destroy(t.gameObject);
            }
            // Destroy only takes effect at the end of the frame, so detaching empties the parent
            // at once and the new rows are not mixed with the old ones during this frame.
            itemsParent.DetachChildren();
        }

        btnConfirm.interactable = false;
        // Cleared along with the old rows, so confirm stays off until the counter rises again.
        DataSourceItemBase.DataSourceSum = 0;
        foreach (BluetoothDevice d in BluetoothManager.Instance.getDevices()) {
            GameObject obj = Instantiate(d.IsProbe ? prefabProbe : prefabLogger);
            // Passing false keeps the prefab's local layout instead of its world position.
            obj.transform.SetParent(itemsParent, false);
            DataSourceItemBase item = obj.GetComponent<DataSourceItemBase>();
            item.init(d);
        }
    }

    //-----------------------------------------------------------------------
    private void onConfirmSelection() {
        byte listenInfo;
        Dictionary<string, byte> listenList = new Dictionary<string, byte>();
        foreach (DataSourceItemBase d in GetComponentsInChildren<DataSourceItemBase>()) {
            // Only rows that report nonzero listen info are kept. Add throws if two rows share a
            // device address.
            if ((listenInfo = d.GetListenInfo()) > 0) {
                listenList.Add(d.Device.Address, listenInfo);
            }
        }
        DataManager.Instance.ListenList = listenList;
        AppManager.Instance.goTo("MeterScreen");
    }
}
