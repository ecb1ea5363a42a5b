/*
 * Shows one MeterListItem per listened sensor under itemsParent and clears them whenever
 * DataManager reports a new data source. init wires the snap and back buttons, subscribes to that
 * event and empties the list. show rebuilds the items only when none exist, so they persist across
 * visits until the source changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MeterScreen : ScreenBase
{
    public GameObject meterPrefab;
    public Transform itemsParent;

    private Button btnSnap;

    //-----------------------------------------------------------------------
    public static MeterScreen Instance { get; private set; }

    //-----------------------------------------------------------------------
    public override void init() {
        Instance = this;

        foreach (Button b in GetComponentsInChildren<Button>()) {
            switch (b.name) {
                case "Btn_Snap":
                    b.interactable = false;
                    b.onClick.AddListener(DataManager.Instance.takeSnapshot);
                    btnSnap = b;
                    break;
                case "Btn_Back":
                    b.onClick.AddListener(AppManager.Instance.goBack);
                    break;
            }
        }

        DataManager.onDataSourceChanged += onDataSourceChanged;

        reset();
    }

    //-----------------------------------------------------------------------
    public override void show() {
        base.show();
        if (itemsParent.childCount == 0) {
            foreach (KeyValuePair<string, byte> p in DataManager.Instance.ListenList) {
                int i = 0;
                // Each ListenList byte packs a count in its low four bits and a bit mask in its
                // high four. For 0x32 the count is 2 and the mask 0b0011, so bits 0 and 1 each add
                // one item and the loop ends after the second.
                int sensors = p.Value & 0x0F;
                int flag = p.Value >> 4;
                while (sensors > 0) {
                    if ((flag & (1 << i++)) > 0) {
                        GameObject meterItem = GameObject.Instantiate(meterPrefab);
                        meterItem.transform.SetParent(itemsParent, false);
                        meterItem.GetComponent<MeterListItem>().init(p.Key);
                        --sensors;
                    }
                }
            }
        }
        if (btnSnap != null) {
            // Snapping is allowed only while plotting.
            btnSnap.interactable = DataManager.Instance.isPlotting;
        }
    }

    //-----------------------------------------------------------------------
    public void reset() {
        if (itemsParent.childCount > 0) {
            foreach (Transform t in itemsParent) {
                Destroy(t.gameObject);
            }
            // Detaching makes childCount 0 at once, though Destroy finishes later, so the next
            // show rebuilds the list.
            itemsParent.DetachChildren();
        }
    }

    //-----------------------------------------------------------------------
    public void toggleFullscreen(int i) {
        foreach (Transform t in itemsParent) {
            // A negative index shows all items; otherwise only the item at that sibling position
            // stays active.
            t.gameObject.SetActive(i < 0 || (t.GetSiblingIndex() == i));
        }
    }

    //------------------------------------------------------------
    public void onDataSourceChanged() {
        reset();
    }
}
