/*
 * Keeps one loading dialog by caching its handle: repeated Show calls return that handle, and Hide
 * closes the dialog and clears the cache.
 */
using UnityEngine;

public class LoadingDialog : UiDialog
{
    static UiDialogHandle handle;
    public static UiDialogHandle Show()
    {
        if (handle != null)
            return handle;
        return handle = UiDialog.Show("LoadingDialog");
    }
    public static void Hide(object returnValue = null)
    {
        if (handle != null)
        {
            handle.Dialog.Hide(returnValue);
            handle = null;
        }
    }
}
