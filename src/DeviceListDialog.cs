/*
 * Builds a scheduling dialog where the user ticks Bluetooth devices, picks a start and end time
 * and a sampling interval, then passes them to BluetoothManager.schedule on confirm. Show wires
 * every control to shared state: the static device list and interval, and the dialog's t0 and t1.
 * Update re-checks that state each frame to enable the confirm button, and it reads btnConfirm,
 * which only Show assigns.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class DeviceListDialog : UiDialog
{
    private static GameObject prefab;
    /// <summary>
    /// Multipliers that turn the entered count into milliseconds, indexed by dropdown value; index
    /// 0 is the default choice, where the input is disabled.
    /// </summary>
    private static readonly long[] unitMillis = { 0, 1, 1000, 60000, 3600000 };
    /// <summary>
    /// Static and shared across dialogs, so Show clears it before use; each device toggle adds or
    /// removes its entry.
    /// </summary>
    private static List<BluetoothDevice> devices = new List<BluetoothDevice>();
    Button btnConfirm;
    DateTime t0, t1;
    public Transform container;
    static long interval;
    private void Awake()
    {
        prefab = Resources.Load("Prefabs/DeviceListDialogItem") as GameObject;
    }
    public static UiDialogHandle Show(Action<int> callback = null)
    {
        UiDialogHandle handle = UiDialog.Show("DeviceListDialog");
        DeviceListDialog dialog = (DeviceListDialog)handle.Dialog;
        Transform container = dialog.container;

        devices.Clear();
        dialog.t0 = dialog.t1 = DateTime.Now;
        interval = (long)(Util.DEFAULT_SAMPLING_INTERVAL * 1000);

        // Buttons are taken by hierarchy position: start time, end time, cancel, confirm.
        Button[] buttons = handle.Dialog.GetComponentsInChildren<Button>();
        buttons[0].GetComponentInChildren<Text>().text = dialog.t0.GetString();
        buttons[0].onClick.AddListener(() => {
            DateTimeDialog.Show(dialog.t0, (int i) => {
                // i > 0 means the picker was confirmed; only then do t0 and the label change.
                if (i > 0) buttons[0].GetComponentInChildren<Text>().text = (dialog.t0 = DateTimeDialog.result).GetString();
            });
        });
        buttons[1].GetComponentInChildren<Text>().text = dialog.t1.GetString();
        buttons[1].onClick.AddListener(() => {
            DateTimeDialog.Show(dialog.t1, (int i) => {
                if (i > 0) buttons[1].GetComponentInChildren<Text>().text = (dialog.t1 = DateTimeDialog.result).GetString();
            });
        });
        buttons[2].onClick.AddListener(() => {
            dialog.Hide();
        });
        buttons[3].onClick.AddListener(() => {
            dialog.Hide();
            BluetoothManager.Instance.schedule(devices.ToArray(), dialog.t0, dialog.t1, interval);
        });
        dialog.btnConfirm = buttons[3];
        dialog.btnConfirm.interactable = false;

        InputField input = handle.Dialog.GetComponentInChildren<InputField>();
        Dropdown dropdown = handle.Dialog.GetComponentInChildren<Dropdown>();
        input.onValueChanged.AddListener((str) => {
            long l;
            if (long.TryParse(str, out l))
            {
                // With dropdown value 1 (multiplier 1) the count must be a multiple of 100, e.g.
                // 250 is rejected and sets interval to 0, while 300 gives 300.
                if (!(dropdown.value == 1 && l % 100 != 0))
                {
                    interval = l * unitMillis[dropdown.value];
                    return;
                }
            }
            interval = 0;
        });
        dropdown.onValueChanged.AddListener((v) => {
            input.text = string.Empty;
            input.interactable = (v != 0);
            // Changing units clears the text, so interval stays 0 until a new value is typed,
            // except for the default choice.
            interval = v == 0 ? (long)(Util.DEFAULT_SAMPLING_INTERVAL * 1000) : 0;
        });

        foreach (BluetoothDevice d in BluetoothManager.Instance.getDevices())
        {
            GameObject go = Instantiate(prefab);
            go.GetComponentInChildren<Text>().text = d.DisplayName;
            go.GetComponentInChildren<Toggle>().onValueChanged.AddListener((b) => {
                if (b) devices.Add(d); else devices.Remove(d);
            });
            go.transform.SetParent(container, false);
        }

        if (callback != null) handle.Hidden += (UiDialog d, object i) => { callback((int)i); };

        return handle;
    }

    void Update()
    {
        // Confirm needs at least one device, t0 strictly before t1, and an interval of at least
        // 500 that is a multiple of 100; e.g. 2 with dropdown 2 gives 2000 and passes.
        btnConfirm.interactable = devices.Count > 0 && t0.CompareTo(t1) < 0 && interval >= 500 && (interval % 100) == 0;
    }
}
