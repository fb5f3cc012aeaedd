/*
 * Keeps one persistent language manager that builds a Lang from the language saved in PlayerPrefs
 * and tells registered observers when it changes. setSavedLanguage accepts only names listed in
 * availableLanguages, updates the Lang, saves the choice and then notifies. During notification it
 * drops observers that report they no longer exist.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageManager : MonoBehaviour {

    private static LanguageManager instance;
    private Lang lang;
    public string[] availableLanguages = { "Spanish", "English" };

    private HashSet<ILanguageChange> observers = new HashSet<ILanguageChange>();

    public static LanguageManager Instance
    {
        get
        {
            // Reuses an instance already in the scene if there is one; otherwise creates one that
            // survives scene loads.
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType<LanguageManager>();
                if (instance == null)
                {
                    instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                    DontDestroyOnLoad(instance.gameObject);
                }
            }
            return instance;
        }
    }

    public Lang GetLang()
    {
        // Built lazily; ResetLang clears it so the next call rebuilds it from the saved language.
        if (lang == null)
        {
            lang = new Lang("lang", getSavedLanguage(), false);
        }
        return lang;
    }

    public void ResetLang()
    {
        lang = null;
    }

    public string getSavedLanguage()
    {
        // Falls back to the first entry, so the order of availableLanguages sets the default.
        return PlayerPrefs.GetString("language", availableLanguages[0]);
    }

    public void setSavedLanguage(string newLanguage)
    {
        var languages = new List<string>(availableLanguages);
        //Se fija si existe para preservar la seguridad de los datos.
        if (languages.Contains(newLanguage))
        {
            this.GetLang().setLanguage("lang", newLanguage);
            PlayerPrefs.SetString("language", newLanguage);
            this.PostNotification();
        }
    }

    public void AddObserver(ILanguageChange observer)
    {
        // Set semantics: adding the same observer twice registers it only once.
        this.observers.Add(observer);
    }

    public void PostNotification()
    {
        //Verifico objetos no borrados en el set
        var obsoleteObservers = new List<ILanguageChange>();
        foreach (var observator in observers)
        {
            if (observator.exists())
            {
                observator.OnLanguageChanged();
            }
            else
            {
                obsoleteObservers.Add(observator);
                            }
        }
        // Removal waits until after the loop because a HashSet cannot be changed while it is being
        // enumerated.
        observers.RemoveWhere((obj) => obsoleteObservers.Contains(obj));
    }

    public interface ILanguageChange : IMonoBehaviour
    {
        void OnLanguageChanged();
    }
}
