/*
 * Row for a saved file that shows its name; the first button opens the file and the second deletes
 * it, and both receive the name.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class InternalFileListItem : MonoBehaviour
{
    string fname;
    public void init(string fileName, Action<string> open, Action<string> del)
    {
        fname = fileName;
        GetComponentsInChildren<Button>()[0].onClick.AddListener(() => {
            open(fname);
        });
        GetComponentsInChildren<Button>()[1].onClick.AddListener(() => {
            del(fname);
        });
        GetComponentsInChildren<Text>()[0].text = fname;
    }
}
