/*
 * List entry that shows a file's name and passes its stored FileInfo to the callback when its
 * button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FileListItem : MonoBehaviour
{
    FileInfo fileinfo;
    public void init(FileInfo fi, Action<FileInfo> callback)
    {
        fileinfo = fi;
        GetComponent<Button>().onClick.AddListener(() => { callback(fileinfo); });
        GetComponentsInChildren<Text>()[0].text = fi.FileName;
    }
}
