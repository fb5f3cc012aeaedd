/*
 * Once, in Start, fills the options image and the music and sound labels from the current
 * language.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour 
{
    [SerializeField]
    private Image optionsImg;

    [SerializeField]
    private Text musicTxt;

    [SerializeField]
    private Text soundTxt;

    // Use this for initialization
    void Start () 
    {
        Lang lang = LanguageManager.Instance.GetLang();
        optionsImg.sprite = lang.getSprite("SettingsPanel_Options");
        musicTxt.text = lang.getString("SettingsPanel_Music");
        soundTxt.text = lang.getString("SettingsPanel_Sound");
    }
	
}
