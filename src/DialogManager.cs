/*
 * Registers itself as the static instance and calls init on every child dialog, inactive ones
 * included.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogManager : MonoBehaviour
{
    public static DialogManager Instance { get; private set; }
    private Dictionary<string, DialogBase> dialogs = new Dictionary<string, DialogBase>();

    private void Awake()
    {
        Instance = this;

        foreach (DialogBase dlg in GetComponentsInChildren<DialogBase>(true))
            dlg.init();
    }
    public void triggerBackground(bool b)
    {
        // The shared background is this object's Image, with no count of open dialogs.
        GetComponent<Image>().enabled = b;
    }
}
