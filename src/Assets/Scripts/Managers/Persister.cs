/*
 * Saves and loads five pieces of game state, each in its own XML file under
 * Application.persistentDataPath. A save takes the owner's ToString text, encrypts it with
 * EncrypterDecrypter and stores it as the root element's text. A load reads that text back,
 * decrypts it and hands it to the owner's parse method, doing nothing when the file is absent.
 * DeleteGameData removes all five files.
 */
using System.Xml;
using System.IO;
using UnityEngine;

public class Persister {

    public const bool enabled = true;
    public const bool encrypt = true;

    //life data
    private const string UNITS_INVENTORY_FILE = "unitsInventory.xml";
    private const string SCHOOL_FILE = "schoolData.xml";
    private const string RESOURCES_INVENTORY_FILE = "resourcesInventory.xml";
    private const string CONQUEST_PROGRESS_FILE = "conquestProgress.xml";
    private const string UNIT_LOCKS_FILE = "unitsLocks.xml";

    public static void LoadGameData()
    {
        LoadUnitsInventory();
        LoadSchoolData();
        LoadResourcesInventory();
        LoadConquestProgress();
        LoadUnitLocks();
    }

    public static void LoadUnitsInventory()
    {
        string data = LoadDataFromXML(UNITS_INVENTORY_FILE);
        if (data != null)
        {
            UnitsInventory.ParseAndSet(data);
        }
    }

    public static void LoadSchoolData()
    {
        string data = LoadDataFromXML(SCHOOL_FILE);
        if (data != null)
        {
            School.ParseAndLoad(data);
        }
    }

    public static void LoadResourcesInventory()
    {
        string data = LoadDataFromXML(RESOURCES_INVENTORY_FILE);
        if (data != null)
        {
            ResourcesInventory.ParseAndSet(data);
        }
    }

    public static void LoadConquestProgress()
    {
        string data = LoadDataFromXML(CONQUEST_PROGRESS_FILE);
        if (data != null)
        {
            ConquestProgress.ParseAndLoad(data);
        }
    }

    public static void LoadUnitLocks()
    {
        string data = LoadDataFromXML(UNIT_LOCKS_FILE);
        if (data != null)
        {
            UnitLocks.ParseAndLoad(data);
        }
    }

    /// <summary>
    /// XmlResolver is null so the document resolves no external resources. A missing file returns
    /// null, which each Load method treats as nothing to load. The decrypted text is also written
    /// into the in-memory root, which is never saved.
    /// </summary>
    public static string LoadDataFromXML(string fileName)
    {
        XmlDocument xml = new XmlDocument();
        xml.XmlResolver = null;
        string path = Path.Combine(Application.persistentDataPath, fileName);
        if (File.Exists(path))
        {
            xml.Load(path);
            XmlElement root = xml.DocumentElement;
            root.InnerText = EncrypterDecrypter.Decrypt(root.InnerText);
            return root.InnerText;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Each save rewrites the whole file from the current ToString, so that text is exactly what
    /// the matching parse method must accept.
    /// </summary>
    public static void SaveUnitsInventory()
    {
        SaveDataToXML(UNITS_INVENTORY_FILE, UnitsInventory.getUnitsInventory().ToString());
    }

    public static void SaveSchoolData()
    {
        SaveDataToXML(SCHOOL_FILE, School.Instance.ToString());
    }

    public static void SaveResourcesInventory()
    {
        SaveDataToXML(RESOURCES_INVENTORY_FILE, ResourcesInventory.getResourcesInventory().ToString());
    }

    public static void SaveConquestProgress()
    {
        SaveDataToXML(CONQUEST_PROGRESS_FILE, ConquestProgress.Instance.ToString());
    }

    public static void SaveUnitLocks()
    {
        SaveDataToXML(UNIT_LOCKS_FILE, UnitLocks.getUnitLocks().ToString());
    }

    /// <summary>
    /// A new file first gets an empty data root and is saved. Then, as with an existing file, its
    /// root is cleared and given the encrypted text before the final save, so the file holds one
    /// root with only the latest data.
    /// </summary>
    private static void SaveDataToXML(string fileName, string data)
    {
        XmlDocument xml = new XmlDocument();
        xml.XmlResolver = null;
        string path = Path.Combine(Application.persistentDataPath, fileName);
        XmlElement root;
        if (File.Exists(path))
        {
            xml.Load(path);
            root = xml.DocumentElement;
            root.InnerXml = string.Empty;
        }
        else
        {
            root = xml.CreateElement("data");
            xml.AppendChild(root);
            xml.Save(path);
        }
        data = EncrypterDecrypter.Encrypt(data);

        root.RemoveAll();
        root.InnerText = data;        
        xml.Save(path);
    }
    
    /// <summary>
    /// Each file is deleted only if present, so calling this with no saved data does nothing, and
    /// objects already loaded in memory stay as they are.
    /// </summary>
    public static void DeleteGameData()
    {
        string path = Path.Combine(Application.persistentDataPath, UNITS_INVENTORY_FILE);
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        path = Path.Combine(Application.persistentDataPath, SCHOOL_FILE);
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        path = Path.Combine(Application.persistentDataPath, RESOURCES_INVENTORY_FILE);
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        path = Path.Combine(Application.persistentDataPath, CONQUEST_PROGRESS_FILE);
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        path = Path.Combine(Application.persistentDataPath, UNIT_LOCKS_FILE);
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
}
