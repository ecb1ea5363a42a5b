/*
 * Shows one sensor channel, chosen by the item's sibling index, as a meter with a numeric reading.
 * Update polls DataManager.LastUpdateTime each frame and refreshes the meter and text only when it
 * is newer than the last value seen. init relies on the child Text order: header, reading, unit.
 * Visibility cycles the layout through three states via the AspectRatioFitters. The settings
 * dialog applies its style and visibility only when it closes with a true result.
 */
using UnityEngine;
using UnityEngine.UI;

public class MeterListItem: MonoBehaviour
{
    private Text reading;
    private bool initialized;
    private SensorData latestData;
    public int visibility = 0;
    private float lastUpdateTime=0;
    public Meter meter;
    
    private static readonly string[] names = new string[]{"Ambient temperature","Temperature","Noise level","Light intensity","Temperature"};
    
    private bool isFullscreen;
    
    private void Update()
    {
        if (lastUpdateTime < DataManager.Instance.LastUpdateTime)
        {
            lastUpdateTime = DataManager.Instance.LastUpdateTime;
            updateStreamData();
        }
    }
    
    #region interface implementation
    public void init(string addr)
    {
        meter = GetComponentInChildren<Meter>();
        
        Text[] texts = GetComponentsInChildren<Text>(true);
        
        reading = texts[1];
        
        // Zeroing the timestamp and refreshing here fills latestData before it is read below.
        // meter and reading must already be assigned.
        lastUpdateTime = 0;
        updateStreamData();
        // Each meter type owns a block of six backgrounds; the settings dialog later adds its
        // style within the same block.
        meter.setBackground(6 * latestData.MeterType);
        
        // header has label and unit
        texts[0].text = DataManager.Instance.meterLabels[transform.GetSiblingIndex()] + " - " + latestData.Type.Name() + " (" + latestData.Type.UnitString() + ")";
        
        texts[2].text = latestData.Type.UnitString();
    }
    
    public string getName()
    {
        Text[] texts = GetComponentsInChildren<Text>(true);
        return texts[0].text;
    }
    
    private void updateStreamData()
    {
        latestData = DataManager.Instance.getLatestData(transform.GetSiblingIndex());
        meter.update(latestData.ValueFactor);
        reading.text = latestData.ValueString;
    }
    
    public void toggleFullscreen(bool b)
    {
        // prevent event flooding
        if (isFullscreen == b)
            return;
        // Entering fullscreen passes this item's sibling index; leaving passes -1.
        GetComponentsInParent<MeterScreen>()[0].toggleFullscreen((isFullscreen = b) ? transform.GetSiblingIndex() : -1);
    }
    
    public void toggleVisibility()
    {
        // Cycles through 0, 1 and 2. applyVisibility stores the remainder, so the counter never
        // grows past 2.
        applyVisibility(++visibility % 3);
    }
    
    public void applyVisibility(int v)
    {
        // Fitters come in hierarchy order; index 0's ratio is derived from indices 1 and 2.
        AspectRatioFitter[] aspects = GetComponentsInChildren<AspectRatioFitter>(true);
        switch(visibility = v)
        {
            case 0: // all, adjust aspect ratios
                aspects[2].aspectRatio = 1f;
                // With both parts shown, the overall ratio is their sum: a first-part ratio of 2
                // gives 3.
                aspects[0].aspectRatio = aspects[1].aspectRatio + aspects[2].aspectRatio;
                aspects[1].gameObject.SetActive(true);
                aspects[2].gameObject.SetActive(true);
                break;
            case 1: // fewer, adjust aspect ratios
                aspects[0].aspectRatio = aspects[1].aspectRatio;
                aspects[1].gameObject.SetActive(true);
                aspects[2].gameObject.SetActive(false);
                break;
            case 2: // fewest
                aspects[0].aspectRatio = aspects[2].aspectRatio = 3f;
                aspects[1].gameObject.SetActive(false);
                aspects[2].gameObject.SetActive(true);
                break;
        }
        
        // A value of 3, which toggleVisibility never produces, deactivates the first fitter's
        // object.
        aspects[0].gameObject.SetActive(v != 3);
    }
    
    public void onHeaderPressed()
    {
        UiDialog.Show("MeterSettingDialog", this).Hidden += (d, result) => {
            // The result is cast to bool, so the dialog must report a bool.
            if ((bool)result)
            {
                meter.setBackground(latestData.MeterType * 6 + (d as MeterSettingDialog).style);
                applyVisibility((d as MeterSettingDialog).visibility);
            }
        };
    }
    #endregion
}
