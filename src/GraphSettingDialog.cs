/*
 * Edits the graph's duration and sampling interval, held in param in seconds (index 0 duration, 1
 * interval). Show reads the current values from DataManager, turns each into a count and a unit
 * selection, then binds the inputs and dropdowns so that they update param and enable buttons[1]
 * only for valid entries. Every button hides the dialog with its sibling index, which the optional
 * callback receives.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GraphSettingDialog : UiDialog
{
    /// <summary>
    /// Divisors between adjacent units; the interval uses the first three and the duration the last
    /// three.
    /// </summary>
    static readonly int[] unitSteps = { 1000, 60, 60, 24 };
    /// <summary>
    /// Seconds per unit; the interval dropdown value indexes it directly and the duration value
    /// plus one does, while index 0 is the default choice.
    /// </summary>
    static readonly float[] unitSeconds = { 0, 0.001f, 1, 60, 3600, 86400 };

    public static float[] param = new float[2];
    static bool locked = false;

    public static UiDialogHandle Show(Action<int> callback = null)
    {

        UiDialogHandle handle = UiDialog.Show("GraphSettingDialog");
        InputField[] inputs = handle.Dialog.GetComponentsInChildren<InputField>();
        Dropdown[] dropdowns = handle.Dialog.GetComponentsInChildren<Dropdown>();
        Button[] buttons = handle.Dialog.GetComponentsInChildren<Button>();

        // initialization
        float it = DataManager.Instance.Interval;
        float dt = DataManager.Instance.Duration;
        param[1] = it;
        param[0] = dt;
        string[] logLabels = { "New Duration: ", "New Interval: " };

        // determine initial input value & dropdown selection for interval 
        if (it == Util.DEFAULT_SAMPLING_INTERVAL)
        {
            inputs[1].contentType = InputField.ContentType.Standard;
            inputs[1].text = string.Empty;
            inputs[1].interactable = false;
            dropdowns[1].value = 0;
        }
        else
        {
            int i = 0;
            it *= 1000;
            while (it >= unitSteps[i] && i < (unitSteps.Length - 1)) it /= unitSteps[i++];
            inputs[1].contentType = InputField.ContentType.IntegerNumber;
            inputs[1].text = string.Format("{0:N0}", it);
            inputs[1].interactable = true;
            dropdowns[1].value = i + 1;
        }

        // determine initial input value & dropdown selection for duration
        if (dt == Util.DEFAULT_SAMPLING_DURATION)
        {
            inputs[0].contentType = InputField.ContentType.Standard;
            inputs[0].text = string.Empty;
            inputs[0].interactable = false;
            dropdowns[0].value = 0;
        }
        else
        {
            int i = 1;
            while (i < unitSteps.Length && dt > unitSteps[i]) dt /= unitSteps[i++];
            inputs[0].contentType = InputField.ContentType.IntegerNumber;
            inputs[0].text = string.Format("{0:N0}", dt);
            inputs[0].interactable = true;
            dropdowns[0].value = i;
        }

        // bind UI event
        foreach (InputField input in inputs)
            input.onValueChanged.AddListener((str) => {
                // The field is chosen by GameObject name, so the duration input and dropdown must
                // be named "Duration".
                int i = input.name == "Duration" ? 0 : 1;
                float value;
                if (float.TryParse(str, out value))
                {
                    float seconds = value * unitSeconds[dropdowns[i].value + (1 - i)];
                    // Only the interval has a 0.5 s minimum, and with dropdown value 1 (0.001 s)
                    // it must be a multiple of 100; invalid input disables confirm and leaves
                    // param unchanged.
                    if (i == 0 || seconds >= 0.5f)
                    {
                        param[i] = seconds;
                        Debug.Log(logLabels[i] + param[i]);
                        buttons[1].interactable = (i == 0 || dropdowns[i].value != 1 || value % 100 == 0);
                    }
                    else
                    {
                        buttons[1].interactable = false;
                    }
                }
                else
                {
                    buttons[1].interactable = false;
                }
            });
        
        foreach (Dropdown dropdown in dropdowns)
            dropdown.onValueChanged.AddListener((v) => {
                int i = dropdown.name == "Duration" ? 0 : 1;

                inputs[i].interactable = (v != 0);
                inputs[i].contentType = v == 0 ? InputField.ContentType.Standard : InputField.ContentType.IntegerNumber;
                inputs[i].text = string.Empty;
                // A non-default unit resets param to 0 until a value is typed; the default choice
                // restores the Util default.
                param[i] = v != 0 ? 0 : i == 0 ? Util.DEFAULT_SAMPLING_DURATION : Util.DEFAULT_SAMPLING_INTERVAL;

                // Runs after clearing the text, whose change handler has just disabled the button,
                // so this line decides the final state.
                buttons[1].interactable = v == 0;
            });
        
        foreach (Button btn in buttons)
            btn.onClick.AddListener(() => {
                handle.Dialog.Hide(btn.transform.GetSiblingIndex());
            });

        // bind callback
        if (callback != null)
            handle.Hidden += delegate (UiDialog d, object v)
            {
                callback((int)v);
            };

        // return
        return handle;
    }
}
