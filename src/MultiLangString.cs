/*
 * Replaces its Text with the current language's string named after its GameObject, and keeps the
 * existing text when the lookup gives "err".
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiLangString : MonoBehaviour
{

    //-------------------------------------------------------------------
    public void updateMultiLangString()
    {
        string text = MultiLangManager.Instance.getString(this.gameObject.name);
        if (text != "err")
        {
            this.gameObject.GetComponent<Text>().text = text;
        }
    }
}
