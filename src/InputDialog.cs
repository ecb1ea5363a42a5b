/*
 * Asks for a file name, with header and instruction text. Confirming warns before overwriting an
 * existing CSV in Util.DataPath, then passes the entered name to onConfirmCallback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;

public class InputDialog : UiDialog
{
    public Text header;
    public Text inst;
    public InputField ifld;

    public static UiDialogHandle Show(string header, string instruction, string value, Action<string> onConfirmCallback)
    {
        UiDialogHandle handle = UiDialog.Show("InputDialog");
        InputDialog dialog = handle.Dialog as InputDialog;

        dialog.header.text = header;
        dialog.inst.text = instruction;
        dialog.ifld.text = value;

        foreach (Button b in handle.Dialog.GetComponentsInChildren<Button>())
        {
            // The button at sibling index 0 only closes the dialog; any other button confirms.
            if (b.transform.GetSiblingIndex() > 0)
                b.onClick.AddListener(() =>
                {
                    if (File.Exists(Util.DataPath + "/" + dialog.ifld.text + ".csv"))
                        MessageDialog.Show("File \"" + dialog.ifld.text + "\" already exists, overwrite ?", new string[] { "No", "Yes" }, (int i) =>
                        {
                            if (i > 0)
                            {
                                // The dialog is hidden before the callback, and the name is read
                                // from the field at click time.
                                handle.Dialog.Hide();
                                onConfirmCallback(dialog.ifld.text);
                            }
                        });
                    else
                    {
                        handle.Dialog.Hide();
                        onConfirmCallback(dialog.ifld.text);
                    }
                });
            else
                b.onClick.AddListener(() => { handle.Dialog.Hide(); });
        }
        return handle;
    }
}
