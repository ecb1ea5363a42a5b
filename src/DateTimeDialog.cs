/*
 * Shows a dialog with six input fields for year, month, day, hour, minute and second, filled from
 * dt. Each edit reparses all six fields; the second button is enabled only while they form a valid
 * date and time, whose value is kept in the static result. The callback receives 0 or 1 depending
 * on which button closed the dialog.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class DateTimeDialog : UiDialog
{
    public static DateTime result;
    public static UiDialogHandle Show(DateTime dt, Action<int> callback = null)
    {
        var handle = UiDialog.Show("DateTimeDialog");
        var inputs = handle.Dialog.GetComponentsInChildren<InputField>();
        var buttons = handle.Dialog.GetComponentsInChildren<Button>();
        inputs[0].text = dt.Year.ToString();
        inputs[1].text = dt.Month.ToString().PadLeft(2, '0');
        inputs[2].text = dt.Day.ToString().PadLeft(2, '0');
        inputs[3].text = dt.Hour.ToString().PadLeft(2, '0');
        inputs[4].text = dt.Minute.ToString().PadLeft(2, '0');
        inputs[5].text = dt.Second.ToString().PadLeft(2, '0');
        // result starts as dt so it holds a value even if nothing is edited.
        result = dt;
        foreach (var input in inputs)
        {
            input.onValueChanged.AddListener((str) => {
                // Fields are padded so a single digit such as month "2" parses as "02".
                bool flag = DateTime.TryParseExact(
                    $"{inputs[0].text}/{inputs[1].text.PadLeft(2, '0')}/{inputs[2].text.PadLeft(2, '0')},{inputs[3].text.PadLeft(2, '0')}:{inputs[4].text.PadLeft(2, '0')}:{inputs[5].text.PadLeft(2, '0')}",
                    "yyyy/MM/dd,HH:mm:ss",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime ndt);
                buttons[1].interactable = flag;
                if (flag)
                    result = ndt;
            });
        }
        buttons[0].onClick.AddListener(() => handle.Dialog.Hide(0));
        buttons[1].onClick.AddListener(() => handle.Dialog.Hide(1));
        if (callback != null)
        {
            handle.Hidden += (d, i) => callback((int)i);
        }
        return handle;
    }
}
