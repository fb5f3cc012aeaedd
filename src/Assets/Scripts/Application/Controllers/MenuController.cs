using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour, LanguageManager.ILanguageChange, IMonoBehaviour
{
    private MasterMenuController master;
    [SerializeField]
    protected TransitionBtn backBtn;

    [SerializeField]
    string musicParameterName;
    [SerializeField]
    float musicParameterValue;

    public MasterMenuController Master
    {
        get
        {
            if(master == null)
            {
                master = FindObjectOfType<MasterMenuController>();
            }
            return master;
        }
    }

    // Start is called before the first frame update
    protected virtual void Start()
    {
        OnLanguageChanged();

        LanguageManager.Instance.AddObserver(this);
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (backBtn != null)
            {
                backBtn.Transition();
            }
            else
            {
                Application.Quit();
            }
        }
    }

    /// <summary>
    /// Activa este menu y desactiva el resto.
    /// </summary>
    public void Activate()
    {
        foreach (MenuController menu in Master.Menues)
        {
            if (menu != this)
                menu.gameObject.SetActive(false);
            else
                menu.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Se ejecuta cuando se sale de un menu al pulsar algún botón.
    /// </summary>
    /// <param name="to">Menu hacia el que se dirige.</param>
    public virtual void OnTransitionFrom(MenuController to)
    {

    }
    /// <summary>
    /// Se ejecuta cuando se entra a este menu dede otro al pulsar algún botón.
    /// </summary>
    /// <param name="from">Menu desde el que se viene.</param>
    public virtual void OnTransitionTo(MenuController from)
    {
        if (backBtn != null)
        {
            backBtn.ToGO = from;
        }
        if (musicParameterName != string.Empty)
        {
            Master.SetMusicParameter(musicParameterName, musicParameterValue);
        }
    }

    public virtual void OnLanguageChanged()
    {
    }

    public bool exists()
    {
        return this != null;
    }
}
