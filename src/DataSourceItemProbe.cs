/*
 * Turns a probe's single channel on or off, setting flag and count to 1 or 0 only when updateQuota
 * accepts the change.
 */
using UnityEngine;
using UnityEngine.UI;

public class DataSourceItemProbe : DataSourceItemBase
{
    Toggle toggle;
    public override void init(BluetoothDevice info)
    {
        base.init(info);
        toggle = GetComponentsInChildren<Toggle>()[0];
    }

    public void onTogglePressed()
    {
        if (locked)
            return;
        locked = true;
        bool isOn = toggle.isOn;
        if (updateQuota(isOn ? 1 : -1))
        {
            this.flag = (byte)(isOn ? 1 : 0);
            count = isOn ? 1 : 0;
        }
        else
            toggle.isOn = false;
        locked = false; 
    }
}
