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
        bool flag = toggle.isOn;
        if (updateQuota(flag ? 1 : -1))
        {
            this.flag = (byte)(flag ? 1 : 0);
            count = flag ? 1 : 0;
        }
        else
            toggle.isOn = false;
        locked = false; 
    }
}
