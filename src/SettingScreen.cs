/*
 * Settings screen whose init wires Back to go to the previous screen and Schedule to open the
 * device list dialog with a null argument.
 */
using UnityEngine.UI;

public class SettingScreen : ScreenBase
{
    //-----------------------------------------------------------------------
    public override void init() {
        foreach (Button b in GetComponentsInChildren<Button>()) {
            switch (b.name) {
                case "Btn_Back":
                    b.onClick.AddListener(AppManager.Instance.goBack);
                    break;
                case "Btn_Schedule":
                    b.onClick.AddListener(() => {
                        DeviceListDialog.Show(null);
                    });
                    break;
            }
        }
    }
}
