// Stand-in for Unity's UI: events, event-system pointer types and the UI components the scripts use.
// Setting a Toggle's isOn, an InputField's text or a Dropdown's value to a new value invokes its onValueChanged;
// a Toggle that turns on turns the others of its group off, and one of a group stays on while no other is.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }

    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class PointerEventData
    {
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public struct ColorBlock { }

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class ToggleGroup : UIBehaviour
    {
        internal List<Toggle> toggles = new List<Toggle>();
    }

    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();
        bool on;
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value || !value && group != null && !group.toggles.Exists(t => t != this && t.on))
                    return;
                if ((on = value) && group != null)
                    foreach (Toggle t in group.toggles)
                        if (t != this)
                            t.isOn = false;
                onValueChanged.Invoke(on);
            }
        }
        ToggleGroup inGroup;
        public ToggleGroup group
        {
            get => inGroup;
            // A null group throws here, and a toggle is never removed from a group it leaves;
            // Unity accepts null and unregisters the toggle from its old group.
            set { (inGroup = value).toggles.Add(this); }
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, IntegerNumber }
        public ContentType contentType { get; set; }
        public UnityEvent<string> onValueChanged { get; } = new UnityEvent<string>();
        string value = string.Empty;
        public string text
        {
            get => value;
            // The string is stored as given whatever contentType is, while Unity's InputField
            // drops characters its content type rejects, such as letters for IntegerNumber.
            set { if (this.value != value) onValueChanged.Invoke(this.value = value); }
        }
    }

    public class Dropdown : Selectable
    {
        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();
        int selected;
        public int value
        {
            get => selected;
            // Any int is kept, while Unity clamps the value to the range of the dropdown's
            // options.
            set { if (selected != value) onValueChanged.Invoke(selected = value); }
        }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio { get; set; } = 1;
    }
}
