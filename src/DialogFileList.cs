/*
 * Lists device files sorted by their timestamp names, and each item opens a Close/Import/Delete
 * prompt. Choosing Import, or confirming Delete, hides the list with a composed "FRAD" or "FDEL"
 * command carrying the file key, and the Hidden handler passes that value to the caller's
 * callback. FileInfo parses the raw timestamp name into a DateTime and formats it again for
 * display.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class FileInfo
{
    public string FileKey { get; private set; }
    public string FileName { get { return ft.GetFNString(); } }
    public int FileSize { get; private set; }
    DateTime ft;
    public FileInfo(string fkey, string fname, int size)
    {
        FileKey = fkey;
        FileSize = size;
        // If fname does not match the 14-digit pattern, ft stays DateTime.MinValue and FileName
        // shows that value.
        DateTime.TryParseExact(fname, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out ft);
    }
}

public class FileListDialog : UiDialog
{
    private static GameObject prefab;
    public Transform container;

    private void Awake()
    {
        prefab = Resources.Load("Prefabs/FileListItem") as GameObject;
    }

    public static void Show(string header, FileInfo[] files, Action<object> callback)
    {
        UiDialogHandle handle = UiDialog.Show("FileListDialog");
        Transform container = (handle.Dialog as FileListDialog).container;
        handle.Dialog.GetComponentsInChildren<Button>()[0].onClick.AddListener(() => { handle.Dialog.Hide(); });
        handle.Dialog.GetComponentsInChildren<Text>()[0].text = header;
        Util.clearChild(container);

        // FileName is a fixed-width yyyyMMddHHmmss string, so string order matches time order.
        Array.Sort(files, (FileInfo a, FileInfo b) => string.Compare(a.FileName, b.FileName));

        foreach (FileInfo fi in files)
        {
            GameObject go = Instantiate(prefab);
            go.GetComponent<FileListItem>().init(fi, (f) => {
                handle.Dialog.StartCoroutine(askFileAction(handle.Dialog, f));
            });
            go.transform.SetParent(container, false);
        }

        handle.Hidden += (UiDialog d, object o) => { callback(o); };
    }

    /// <summary>
    /// Loops so that cancelling the delete confirmation returns to the file prompt; Close ends the
    /// coroutine and leaves the list open.
    /// </summary>
    static IEnumerator askFileAction(UiDialog d, FileInfo f)
    {
        while (true)
        {
            UiDialogHandle handle = MessageDialog.Show("File Name: " + f.FileName + "\n\nFile Size: " + f.FileSize + " bytes", new string[] { "Close", "Import", "Delete" });
            yield return d.StartCoroutine(handle.WaitForHide());
            switch ((int)handle.ReturnValue)
            {
                case 0:
                    yield break;
                case 1:
                    // The value given to Hide becomes what the list's Hidden handler forwards to
                    // the callback.
                    d.Hide(Util.composeCommand(new object[] { "FRAD", f.FileKey }));
                    yield break;
                case 2:
                    handle = MessageDialog.Show("Delete file \"" + f.FileName + "\" from device?\n\nThis action is irreversible.", new string[] { "Cancel", "Delete" });
                    yield return d.StartCoroutine(handle.WaitForHide());
                    if ((int)handle.ReturnValue == 1)
                    {
                        d.Hide(Util.composeCommand(new object[] { "FDEL", f.FileKey }));
                        yield break;
                    }
                    break;
            }
        }
    }
}
