// The engine's part at run time: starts the player on the host's scene and runs typed commands,
// one a line, with one frame after each (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Tacticsoft;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Touch ids that a "down" command pressed, each mapped to the object it pressed. "up" accepts
    /// only ids found here, sends the release to that object's handler and then removes the entry.
    /// </summary>
    static Dictionary<int, GameObject> pressed = new Dictionary<int, GameObject>();

    public static void Main()
    {
        // Sets the invariant culture for both parsing and formatting, so "wait 1.5" parses and
        // show prints decimals with a dot whatever the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scene.build();
        Player.start();
        string line;
        // Reading stops at the end of input or at a line that trims to "quit". Every other line,
        // blank ones too, prints its output and then one frame runs before the next line is read.
        while ((line = System.Console.ReadLine()) != null && line.Trim() != "quit")
        {
            System.Console.Write(run(line));
            Player.frame();
        }
    }

    // Runs one command and returns what it prints.
    public static string run(string line)
    {
        // Splits on single spaces and drops empty entries, so a run of spaces counts as one
        // separator. A blank line gives no words and runs no command.
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string output = string.Empty;
        if (w.Length > 0)
            Player.guard(() => output = command(w, line.Trim()));
        return output;
    }

    static string command(string[] w, string line)
    {
        // The commands here take no target object. Every other first word falls through to the
        // target lookup below.
        switch (w[0])
        {
            case "show":
                StringBuilder sb = new StringBuilder();
                show(Scene.canvas, 0, sb);
                return sb.ToString();
            case "wait":
                Player.run(float.Parse(w[1]));
                return string.Empty;
            case "move":
                // Arguments come in triples of id, x and y, and a trailing incomplete group is
                // ignored. So "move 1 10 20 2 30" sets touch 1 to (10, 20) and never calls
                // setTouch for id 2.
                for (int i = 1; i + 2 < w.Length; i += 3)
                    Input.setTouch(int.Parse(w[i]), new Vector2(float.Parse(w[i + 1]), float.Parse(w[i + 2])));
                return string.Empty;
            case "up":
                int id = int.Parse(w[1]);
                if (!pressed.ContainsKey(id))
                    return $"no touch {id}\n";
                // The optional third word names the object under the finger at release. If it is
                // given but not found, nothing is released and the touch stays in pressed.
                GameObject under = w.Length > 2 ? find(w[2]) : null;
                if (w.Length > 2 && under == null)
                    return $"no {w[2]}\n";
                // The release uses the touch's current position, so a "move" between down and up
                // changes where the release happens.
                PointerEventData up = pointer(id, Input.touches.First(t => t.fingerId == id).position);
                up.pointerCurrentRaycast = new RaycastResult { gameObject = under };
                // The handler is searched from the pressed object up through its parents, the same
                // way "down" found its handler.
                pressed[id].GetComponentInParent<IPointerUpHandler>().OnPointerUp(up);
                pressed.Remove(id);
                Input.removeTouch(id);
                return string.Empty;
        }
        // Every remaining command needs a target object as its second word.
        if (w.Length < 2)
            return $"unknown command: {line}\n";
        GameObject go = find(w[1]);
        if (go == null)
            return $"no {w[1]}\n";
        Selectable s = go.GetComponent<Selectable>();
        // Objects without a Selectable pass this check. A non-interactable one is refused before
        // any action is taken.
        if (s != null && !s.interactable)
            return $"{w[1]} is disabled\n";
        switch (w[0])
        {
            case "click":
                go.GetComponent<Button>().onClick.Invoke();
                break;
            case "toggle":
                go.GetComponent<Toggle>().isOn = !go.GetComponent<Toggle>().isOn;
                break;
            case "type":
                // The words after the target are rejoined with single spaces, so "type Name a   b"
                // sets the text to "a b".
                go.GetComponent<InputField>().text = string.Join(" ", w.Skip(2));
                break;
            case "select":
                go.GetComponent<Dropdown>().value = int.Parse(w[2]);
                break;
            case "down":
                // The form is "down TARGET ID X Y". The touch is recorded at that position and the
                // object is stored in pressed before the nearest pointer-down handler at or above
                // it is called.
                int id = int.Parse(w[2]);
                Vector2 position = new Vector2(float.Parse(w[3]), float.Parse(w[4]));
                Input.setTouch(id, position);
                pressed[id] = go;
                go.GetComponentInParent<IPointerDownHandler>().OnPointerDown(pointer(id, position));
                break;
            default:
                return $"unknown command: {line}\n";
        }
        return string.Empty;
    }

    static PointerEventData pointer(int id, Vector2 position)
    {
        return new PointerEventData { pointerId = id, position = position };
    }

    // Active objects in show's order.
    static IEnumerable<GameObject> active(GameObject go)
    {
        // An inactive object hides its whole subtree, which is the same rule show applies.
        if (!go.activeSelf)
            yield break;
        yield return go;
        foreach (Transform t in go.transform)
            foreach (GameObject child in active(t.gameObject))
                yield return child;
    }

    // NAME, or NAME#K for the K-th of that name
    public static GameObject find(string spec)
    {
        // "Btn_OK#2" skips the first active Btn_OK in show's order and returns the second. No "#",
        // "#1" and also "#0" all give the first, since Skip with a count of zero or less skips
        // nothing. Too few matches give null.
        string[] parts = spec.Split('#');
        return active(Scene.canvas).Where(g => g.name == parts[0]).Skip(parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0).FirstOrDefault();
    }

    static void show(GameObject go, int depth, StringBuilder sb)
    {
        if (!go.activeSelf)
            return;
        // Indents two spaces per level, then writes the name and each component's tag on the same
        // line.
        sb.Append(' ', depth * 2).Append(go.name);
        foreach (Component c in go.GetComponents<Component>())
            sb.Append(describe(c));
        sb.AppendLine();
        // A TableRow's children are not listed, because describe already prints its cells' texts
        // on the row's own line.
        if (go.GetComponent<TableRow>() == null)
            foreach (Transform t in go.transform)
                show(t.gameObject, depth + 1, sb);
    }

    static string describe(Component c)
    {
        // Each component adds at most one tag. An Image shows its sprite's name if it has one, and
        // its colour only when that is not white. A RectTransform appears only when its z angle is
        // not zero.
        string s = c switch
        {
            Text t => $" \"{t.text}\"",
            Button => " [button]",
            Toggle t => t.isOn ? " [on]" : " [off]",
            InputField f => $" [input \"{f.text}\"]",
            Dropdown d => $" [dropdown {d.value}]",
            Image i => (i.sprite != null ? $" [{i.sprite.name}]" : string.Empty) + (i.color.Equals(Color.white) ? string.Empty : $" [color {i.color.r:0.##} {i.color.g:0.##} {i.color.b:0.##}]"),
            RectTransform r when r.eulerAngles.z != 0 => $" [angle {r.eulerAngles.z:0.#}]",
            WMG_Axis_Graph g => $" [x {g.xAxis.AxisMinValue:0.##} .. {g.xAxis.AxisMaxValue:0.##}, y {g.yAxis.AxisMinValue:0.##} .. {g.yAxis.AxisMaxValue:0.##}]",
            WMG_Series p => $" [{p.pointValues.Count} points" + (p.pointValues.Count > 0 ? $" {p.pointValues[0]} .. {p.pointValues.Last()}]" : "]"),
            TableRow r => " [" + string.Join(" | ", r.GetComponentsInChildren<Text>().Select(t => t.text)) + "]",
            _ => string.Empty
        };
        // Any non-interactable Selectable gets " disabled" after its tag; command uses the same
        // condition to refuse a target.
        return s + (c is Selectable sel && !sel.interactable ? " disabled" : string.Empty);
    }
}
