/*
 * Base for app screens: init is an empty hook for subclasses, and show and dismiss just activate
 * or deactivate the screen's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ScreenBase : MonoBehaviour
{
    //-----------------------------------------------------------------------
    public virtual void init() { }

    public virtual void show() {
        this.gameObject.SetActive(true);
    }

    public virtual void dismiss() {
        this.gameObject.SetActive(false);
    }
}
