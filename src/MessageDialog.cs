/*
 * Shows a message with one button per label; clicking a button hides the dialog with its sibling
 * index, which the optional callback receives as an int.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MessageDialog : UiDialog
{
    public static UiDialogHandle Show(string msg, string[] labels, Action<int> callback = null)
    {
        UiDialogHandle handle = UiDialog.Show("MessageDialog");
        foreach (Button b in handle.Dialog.GetComponentsInChildren<Button>())
        {
            int i = b.transform.GetSiblingIndex();
            // Buttons beyond labels.Length are deactivated, and labels beyond the button count are
            // unused.
            b.gameObject.SetActive(i < labels.Length);
            if (b.gameObject.activeSelf)
            {
                b.GetComponentInChildren<Text>().text = labels[i];
                b.onClick.AddListener(() => { handle.Dialog.Hide(i); });
            }
        }
        // The message Text must be the first active Text in hierarchy order.
        handle.Dialog.GetComponentsInChildren<Text>()[0].text = msg;

        if (callback != null)
            handle.Hidden += delegate (UiDialog d, object v) { callback((int)v); };

        return handle;
    }
}
