// Stand-in for Lang, an outside XML localisation script the game copied in (its source is not in this
// repository), plus the game's own getSprite: written from the game's calls. It reads the TextAsset at the
// Resources path (src/Assets/Resources/lang.xml): one element per language, holding
// <string name="key">text</string> and <sprite name="key">sprite name</sprite> entries.
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class Lang
{
    private XmlDocument document;
    private readonly Dictionary<string, string> strings = new Dictionary<string, string>();
    private readonly Dictionary<string, string> sprites = new Dictionary<string, string>();

    /// <summary>path: the Resources path of the language file, or with web the file's text itself.</summary>
    public Lang(string path, string language, bool web)
    {
        document = new XmlDocument();
        document.XmlResolver = null;
        if (web)
        {
            document.LoadXml(path);
        }
        else
        {
            document.LoadXml(Resources.Load<TextAsset>(path).text);
        }
        SetLanguage(language);
    }

    public void setLanguage(string path, string language)
    {
        document = new XmlDocument();
        document.XmlResolver = null;
        document.LoadXml(Resources.Load<TextAsset>(path).text);
        SetLanguage(language);
    }

    private void SetLanguage(string language)
    {
        strings.Clear();
        sprites.Clear();
        XmlNode section = document.DocumentElement.SelectSingleNode(language);
        if (section == null)
        {
            Debug.LogError("The language " + language + " is not in the language file");
            return;
        }
        foreach (XmlNode node in section.ChildNodes)
        {
            XmlElement element = node as XmlElement;
            if (element == null) continue;
            Dictionary<string, string> table = element.Name == "sprite" ? sprites : strings;
            table[element.GetAttribute("name")] = element.InnerText;
        }
    }

    public string getString(string name)
    {
        string value;
        if (!strings.TryGetValue(name, out value))
        {
            Debug.LogError("The specified string does not exist: " + name);
            return "";
        }
        return value;
    }

    public Sprite getSprite(string name)
    {
        string value;
        if (!sprites.TryGetValue(name, out value))
        {
            Debug.LogError("The specified sprite does not exist: " + name);
            return null;
        }
        return Sprite.Placeholder(value);
    }
}
