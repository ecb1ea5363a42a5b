/*
 * Lets the user pick which of a logger's four channels to listen to, with toggle 0 switching all
 * of them and toggles 1 to 4 one each. A change is applied only when updateQuota accepts the
 * change in channel count; otherwise the pressed toggle is turned back off.
 */
using UnityEngine;
using UnityEngine.UI;

public class DataSourceItemLogger : DataSourceItemBase
{
    public Image imageArrow;
    public GameObject lower;
    Toggle[] toggles;
    public override void init(BluetoothDevice info)
    {
        base.init(info);
        toggles = GetComponentsInChildren<Toggle>(true);
    }

    public void onTogglePressed(int idx)
    {
        // Guards against re-entry while this method sets other toggles' isOn.
        if (locked)
            return;
        locked = true;
        bool isOn = toggles[idx].isOn;
        if (idx == 0)
        {
            if (updateQuota(isOn ? 4 : -count))
            {
                this.flag = (byte)(isOn ? 0x0f : 0);
                count = isOn ? 4 : 0;
                foreach (var toggle in toggles)
                    toggle.isOn = isOn;
            }
            else
                toggles[0].isOn = false;
        }
        else if (updateQuota(isOn ? 1 : -1))
        {
            // Toggle idx owns bit idx - 1 of the mask; XOR flips it.
            this.flag ^= (byte)(1 << (idx - 1));
            count += isOn ? 1 : -1;
            toggles[0].isOn = count > 0;
        }
        else
            toggles[idx].isOn = false;
        // The master toggle's second image turns gray when only some channels (1 to 3) are on.
        toggles[0].GetComponentsInChildren<Image>()[1].color = count % 4 != 0 ? Color.gray : Color.white;
        locked = false;
    }

    public void hideShowLower()
    {
        lower.SetActive(!lower.activeSelf);
        imageArrow.transform.Rotate(0, 0, 180);
    }
}
