/*
 * Edits a meter's visibility flags and style. OnShow sets the toggles from the target
 * MeterListItem, and OnHide reads them back into visibility and style.
 */
using UnityEngine;
using UnityEngine.UI;

public class MeterSettingDialog : UiDialog
{
    MeterListItem target;
    public int style, visibility;
    public override void OnShow(object param)
    {
        target = param as MeterListItem;

        GetComponentsInChildren<Text>(true)[0].text = target.getName();
        // Packs visibility from bit 3 up and Idx % 6 (0..5) into the low three bits.
        byte v = (byte)(target.visibility << 3 | (target.meter.Idx % 6));
        int cnt = 0;

        foreach (Toggle t in GetComponentsInChildren<Toggle>(true))
        {
            if (cnt++ < 2)
            {
                // Precedence makes this v & (0x10 >> n), so the first toggle reads bit 0x10 and
                // the second reads 0x08.
                t.isOn = (v & 0x10 >> (cnt - 1)) > 0;
                continue;
            }
            t.isOn = (v & 0x7) == t.transform.GetSiblingIndex();
            t.GetComponentsInChildren<Image>(true)[3].sprite = target.meter.getSprites()[cnt - 3];
        }
    }

    public override void OnHide()
    {
        foreach (Toggle t in GetComponentsInChildren<Toggle>(true))
        {
            if (t.isOn )
            {
                if (style < 2)
                    visibility |= 0x02 >> style;
                else
                    break;
            }
            style++;
        }
        // style ends as the index of the first selected meter toggle after the two flag toggles;
        // those flag toggles set 0x02 and 0x01.
        style -= 2;
    }

    public void triggerMeters() {
        Toggle[] toggles = GetComponentsInChildren<Toggle>(true);
        // Meter choices stay locked while the first toggle is on.
        for (int i = 2; i < toggles.Length; i++) toggles[i].interactable = !toggles[0].isOn;
    }

    public void onButtonPressed(bool isConfirm)
    {
        Hide(isConfirm);
    }
}
