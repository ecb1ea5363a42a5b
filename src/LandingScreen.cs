/*
 * Single-button start screen: pressing its first child button goes to the data source screen.
 */
using UnityEngine.UI;

public class LandingScreen : ScreenBase
{
    //-----------------------------------------------------------------------
    public override void init() {
        Button b = GetComponentInChildren<Button>();
        b.onClick.AddListener(() => {
            AppManager.Instance.goTo("DataSourceScreen");
        });
    }
}
