/*
 * Opens dialogs from prefabs and reports when they close. Show loads "Prefabs/" plus the name,
 * parents the copy under DialogManager, gives it a handle, then calls show and OnShow. Hide runs
 * OnHide and dismiss, lets the handle store the return value and raise Hidden, and then destroys
 * the dialog. WaitForHide yields once per frame until that happens.
 */
using System;
using System.Collections;
using UnityEngine;

public class UiDialogHandle
{
    public UiDialog Dialog { get; private set; }
    public object ReturnValue { get; private set; }
    public event Action<UiDialog, object> Hidden;
    private bool hidden = false;

    public UiDialogHandle(UiDialog dialog)
    {
        Dialog = dialog;
    }

    public void onHidden(object returnValue)
    {
        ReturnValue = returnValue;
        hidden = true;
        Hidden?.Invoke(Dialog, returnValue);
    }

    public IEnumerator WaitForHide()
    {
        while (!hidden)
            yield return null;
    }
}

public class UiDialog : DialogBase
{
    private UiDialogHandle handle;

    public override void init() { }

    public static UiDialogHandle Show(string name, object param = null)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/" + name) as GameObject);
        go.transform.SetParent(DialogManager.Instance.transform, false);
        UiDialog dialog = go.GetComponent<UiDialog>();
        dialog.handle = new UiDialogHandle(dialog);
        dialog.show();
        dialog.OnShow(param);
        return dialog.handle;
    }

    public void Hide(object returnValue = null)
    {
        OnHide();
        dismiss();
        handle.onHidden(returnValue);
        Destroy(gameObject);
    }

    public virtual void OnShow(object param) { }

    public virtual void OnHide() { }
}
