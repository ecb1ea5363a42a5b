/*
 * Keeps the label strings for one language, loaded from XML/<lang>.xml under the app data folder
 * and keyed by each label's name attribute. getString returns "err" for unknown names.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class MultiLangManager : MonoBehaviour
{
    private Hashtable strings = new Hashtable();
    private string currLang = string.Empty;

    public static MultiLangManager Instance { get; private set; }

    private void Awake() {
        Instance = this;
    }

    private void Start() {
    }


    private void Update() {
    }
    public void setLanguage(string lang) {
        if (currLang == lang) {
            // no change
            return;
        }
        string path;
        // currLang will be update to lang in the next line...
        path = Path.Combine(Application.dataPath, "XML/" + (currLang = lang) + ".xml");
        loadLangFile(path);
    }

    private void loadLangFile(string path) {
        XmlDocument xmldoc = new XmlDocument();
        // With no resolver, external entities and DTDs referenced by the file are not fetched.
        xmldoc.XmlResolver = null;
        xmldoc.Load(path);

        // The table is cleared only after Load succeeds, so a file that fails to parse leaves the
        // previous strings in place.
        strings.Clear();
        XmlElement langNode = xmldoc.DocumentElement["labels"];
        if (langNode != null) {
            IEnumerator ienum = langNode.GetEnumerator();
            while (ienum.MoveNext()) {
                XmlElement label = (XmlElement)ienum.Current;
                // Each child of the labels element is cast to an element, and a repeated name
                // attribute makes Add throw.
                strings.Add(label.GetAttribute("name"), label.InnerText);
            }
        }
    }

    public string getString(string name) {
        if (strings.ContainsKey(name)) {
            return (string)strings[name];
        }
        return "err";
    }
}
