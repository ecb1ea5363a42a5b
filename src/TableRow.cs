/*
 * Table cell that writes strings into its Text children in order.
 */
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

public class TableRow : TableViewCell
{
    public void setContent(params string[] str) {
        int i = 0;
        foreach (Text t in this.GetComponentsInChildren<Text>(true)) {
            bool b;
            // Inactive texts are included so hidden slots can be reused. With three texts and two
            // strings, the third text's parent is deactivated.
            t.transform.parent.gameObject.SetActive(b = (i++ < str.Length));
            if (b)
                t.text = str[i - 1];
        }
    }
}
