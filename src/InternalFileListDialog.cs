/*
 * Lists saved .csv files in a dialog; each row either opens its file through DataManager behind a
 * loading dialog, or asks before deleting it and rebuilding the list. Show sets the header, makes
 * the first button close the dialog, then fills the list from a prefab that Awake loads into a
 * static field.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class InternalFileListDialog : UiDialog
{
    private static GameObject prefab;
    public Transform container;

    private void Awake()
    {
        prefab = Resources.Load("Prefabs/InternalFileListItem") as GameObject;
    }
    public static void Show(string header, Action<object> callback)
    {
        UiDialogHandle handle = UiDialog.Show("InternalFileListDialog");
        handle.Dialog.GetComponentsInChildren<Button>()[0].onClick.AddListener(() => { handle.Dialog.Hide(); });
        handle.Dialog.GetComponentsInChildren<Text>()[0].text = header;
        (handle.Dialog as InternalFileListDialog).loadFile();
    }

    public void loadFile()
    {
        Util.clearChild(container);

        foreach (string s in Util.GetSavedFiles())
        {
            // The match is anywhere in the name and ignores case, so both "a.CSV" and "x.csv.bak"
            // are listed.
            if (s.IndexOf(".csv", StringComparison.CurrentCultureIgnoreCase) < 0) continue;

            GameObject go = Instantiate(prefab);
            go.GetComponent<InternalFileListItem>().init(s, (fn) => {
                Hide();
                LoadingDialog.Show();
                DataManager.Instance.readData(fn, null);
            }, (fn) => {
                StartCoroutine(delFile(this, fn));
            });
            go.transform.SetParent(container, false);
        }
    }

    IEnumerator delFile(UiDialog d, string fname)
    {
        UiDialogHandle handle = MessageDialog.Show("Delete file \"" + fname + "\" ? ", new string[] { "No", "Yes" });
        yield return d.StartCoroutine(handle.WaitForHide());
        // The file is deleted and the list rebuilt only when the returned value is above zero; any
        // other value leaves the list as it is.
        if ((int)handle.ReturnValue > 0) { Util.delFile(fname); loadFile(); }
    }
}
