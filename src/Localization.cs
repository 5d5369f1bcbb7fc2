/*
 * Lazily created singleton that maps text keys to localized strings, loaded from a Resources XML
 * file chosen by the device language. GetCid turns the system language into a folder code.
 * CreateResources fills the dictionary from that folder's strings file. GetText looks keys up with
 * a visible fallback, and SetLanguage reloads the dictionary for another code.
 */
using Microsoft.Win32;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class Localization
{
    private static Localization instance;
    private IDictionary<string, string> resources = new Dictionary<string, string>();

    /// <summary>
    /// Combined as path + cid + "/strings", for example "languages/de/strings" for German.
    /// </summary>
    public static string path = "languages/";

    public static Localization Instance
    {
        get
        {
            if(instance == null)
            {
                // The first access builds the instance, which loads the device-language strings
                // straight away.
                instance = new Localization();
            }
            return instance;
        }
    }

    private Localization() { Init(); }

    private void Init()
    {
        resources.Clear();
        CreateResources(GetCid());
    }

    public string GetCid()
    {
        var lan = Application.systemLanguage;
        // Any language not listed below keeps "en".
        string cid = "en";
        if (lan == SystemLanguage.English) cid = "en";
        else if (lan == SystemLanguage.German) cid = "de";
        else if (lan == SystemLanguage.Spanish) cid = "es";
        else if (lan == SystemLanguage.French) cid = "fr";
        else if (lan == SystemLanguage.Italian) cid = "it";
        else if (lan == SystemLanguage.Japanese) cid = "ja";
        else if (lan == SystemLanguage.Korean) cid = "ko";
        else if (lan == SystemLanguage.Portuguese) cid = "pt";
        else if (lan == SystemLanguage.Russian) cid = "ru";
        else if (lan == SystemLanguage.ChineseTraditional) cid = "zh";
        else if (lan == SystemLanguage.ChineseSimplified) cid = "zh-rCN";
        else if (lan == SystemLanguage.Czech) cid = "cs";
        else if (lan == SystemLanguage.Hungarian) cid = "hu";
        else if (lan == SystemLanguage.Indonesian) cid = "in";
        else if (lan == SystemLanguage.Dutch) cid = "nl";
        else if (lan == SystemLanguage.Polish) cid = "pl";
        else if (lan == SystemLanguage.Romanian) cid = "ro";
        else if (lan == SystemLanguage.Swedish) cid = "sv";
        else if (lan == SystemLanguage.Thai) cid = "th";
        else if (lan == SystemLanguage.Turkish) cid = "tr";
        else if (lan == SystemLanguage.Vietnamese) cid = "vi";
        else if (lan == SystemLanguage.Danish) cid = "da";
        else if (lan == SystemLanguage.Finnish) cid = "fi";
        else if (lan == SystemLanguage.Norwegian) cid = "nb";
        return cid;
    }

    public string GetText(string key)
    {
        string text = string.Empty;
        // On a miss, TryGetValue sets text to null. For example, GetText("quit") with no entry
        // returns "[quit]".
        resources.TryGetValue(key, out text);
        if(string.IsNullOrEmpty(text))
        {
            return "[" + key + "]";
        }
        return text;
    }

    public void SetLanguage(string cid)
    {
        CreateResources(cid);
    }

    public string getXMLText()
    {
        // Always uses the device language, even after SetLanguage has loaded another code.
        var xml = Resources.Load<TextAsset>(path + GetCid() + "/strings");
        return xml.text;
    }

    private void CreateResources(string cid)
    {
        var xml = Resources.Load<TextAsset>(path + cid + "/strings");
        // When the file is missing, the dictionary keeps its previous strings, so SetLanguage with
        // an unknown code changes nothing.
        if (xml == null) { Debug.Log("Couldnt find xml"); return; }
        var xmlDoc = new XmlDocument();
        // A null resolver means the XML document loads no external entities or DTDs.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(xml.text);
        if (xmlDoc == null) { Debug.Log("Couldnt load Xml"); return; }
        // The old strings are cleared only after the new file has loaded, so a missing file never
        // empties the dictionary.
        if (resources != null) resources.Clear();
        // Takes the second top-level node. This expects the file to open with an XML declaration,
        // followed by the root element that holds the string entries.
        var resourcesNode = xmlDoc.ChildNodes.Item(1);
        foreach (XmlNode node in resourcesNode.ChildNodes)
        {
            if (node.LocalName == "string")
            {
                var key = node.Attributes.GetNamedItem("name").Value;
                var value = node.InnerText;
                // With a duplicate key, the first value is kept and each later one is only logged.
                if (resources.ContainsKey(key))
                {
                    Debug.Log(key + " has multiple values!");
                }
                else
                {
                    // Empty text is stored as a placeholder message, so GetText's bracketed
                    // fallback only appears for absent keys.
                    resources.Add(key, !string.IsNullOrEmpty(value) ? value : "No Text for " + key + " found");
                }
            }
        }
    }
}
