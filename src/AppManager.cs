/*
 * Keeps one screen shown at a time. Start inits every ScreenBase under this object, dismisses them
 * all and shows the first. goTo pushes the current screen onto a history and shows the named one,
 * and goBack pops the history. Awake publishes the instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppManager : MonoBehaviour
{
    public static AppManager Instance { get; private set; }

    private ScreenBase current;
    private Stack<ScreenBase> history = new Stack<ScreenBase>();

    private void Awake() {
        Instance = this;
    }

    private void Start() {
        ScreenBase[] screens = GetComponentsInChildren<ScreenBase>();
        foreach (ScreenBase s in screens)
            s.init();
        foreach (ScreenBase s in screens)
            s.dismiss();
        (current = screens[0]).show();
    }

    //-----------------------------------------------------------------------
    public bool goTo(string name) {
        if (current.name == name)
            return false;
        history.Push(current);
        show(System.Array.Find(GetComponentsInChildren<ScreenBase>(true), s => s.name == name));
        return true;
    }

    public void goBack() {
        show(history.Pop());
    }

    private void show(ScreenBase screen) {
        current.dismiss();
        (current = screen).show();
    }
}
