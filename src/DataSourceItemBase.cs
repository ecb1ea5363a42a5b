/*
 * Base for UI rows that show one Bluetooth device, with its name, a battery icon and a data button
 * that opens that device's file list. All instances share one static counter, held to at most 4.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class DataSourceItemBase : MonoBehaviour
{
    public static int DataSourceSum { get; set; } = 0;
    public Sprite[] batteryImages;
    public Image imageBattery;
    public Text deviceName;
    public Button btnData;
    protected byte flag = 0;
    protected int count = 0;
    protected bool locked = false;
    public BluetoothDevice Device { get; protected set; }
    /// <summary>
    /// Adds i to the shared total only if the sum stays at 4 or below. For example, with a total of
    /// 3, i = 2 is refused and the total stays 3. A negative i gives quota back.
    /// </summary>
    protected static bool updateQuota(int i)
    {
        if (DataSourceSum + i > 4)
            return false;
        DataSourceSum += i;
        return true;
    }
    public virtual void init(BluetoothDevice info)
    {
        Device = info;
        deviceName.text = info.DisplayName;
        imageBattery.sprite = batteryImages[info.BatteryLevel];
        if (info.HasData)
        {
            btnData.interactable = true;
            btnData.onClick.AddListener(() => BluetoothManager.Instance.showFiles(Device));
        }
    }

    public byte GetListenInfo()
    {
        // Packs flag into the high four bits and count into the low four. For example, flag 1 and
        // count 3 give 0x13 (19).
        return (byte)(flag << 4 | count);
    }
}
