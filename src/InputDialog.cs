using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;

public class InputDialog : UiDialog
{
    public Text header;
    public Text inst;
    public InputField ifld;

    public static UiDialogHandle Show(string hdr, string instruction, string vlu, Action<string> onConfirmCallback)
    {
        UiDialogHandle handle = UiDialog.Show("InputDialog");
        InputDialog id = handle.Dialog as InputDialog;

        id.header.text = hdr;
        id.inst.text = instruction;
        id.ifld.text = vlu;

        foreach (Button b in handle.Dialog.GetComponentsInChildren<Button>())
        {
            if (b.transform.GetSiblingIndex() > 0)
                b.onClick.AddListener(() =>
                {
                    if (File.Exists(Util.DataPath + "/" + id.ifld.text + ".csv"))
                        MessageDialog.Show("File \"" + id.ifld.text + "\" already exists, overwrite ?", new string[] { "No", "Yes" }, (int i) =>
                        {
                            if (i > 0)
                            {
                                handle.Dialog.Hide();
                                onConfirmCallback(id.ifld.text);
                            }
                        });
                    else
                    {
                        handle.Dialog.Hide();
                        onConfirmCallback(id.ifld.text);
                    }
                });
            else
                b.onClick.AddListener(() => { handle.Dialog.Hide(); });
        }
        return handle;
    }
}
