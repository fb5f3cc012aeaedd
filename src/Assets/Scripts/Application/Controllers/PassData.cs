/*
 * Creates a named GameObject carrying a Hashtable that survives scene loads, for handing data to
 * the next scene; each call makes a new one, and the short overload starts with an empty table.
 */
using System.Collections;
using UnityEngine;

public class PassData : MonoBehaviour
{
    public Hashtable data;

    public static PassData createPassData(string name)
    {
        return createPassData(name, new Hashtable());
    }

    public static PassData createPassData(string name, Hashtable data)
    {
        PassData passData = new GameObject(name).AddComponent<PassData>();
        passData.data = data;
        DontDestroyOnLoad(passData.gameObject);
        return passData;
    }
}
