/*
 * Base for dialogs whose show and dismiss toggle their own object and the manager's shared
 * background together.
 */
using UnityEngine;

public abstract class DialogBase : MonoBehaviour
{
    public abstract void init();
    public void show()
    {
        gameObject.SetActive(true);
        DialogManager.Instance.triggerBackground(true);
    }
    public void dismiss()
    {
        gameObject.SetActive(false);
        DialogManager.Instance.triggerBackground(false);
    }
}
