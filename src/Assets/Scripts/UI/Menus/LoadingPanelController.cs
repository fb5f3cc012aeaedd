/*
 * Keeps one loading panel, built from the "LoadingPanel" prefab in Resources either the first time
 * Instance is read or as a child of a given parent. Each new panel spawns a runner object at the
 * origin and shows the localized "loading" text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanelController : MonoBehaviour {
    [SerializeField]
    Text loadingTxt;
    [SerializeField]
    GameObject runnerPrefab;

    private static LoadingPanelController instance;

    public static LoadingPanelController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Object.Instantiate<LoadingPanelController>(Resources.Load<LoadingPanelController>("LoadingPanel"));
                // Only panels created by the getter take the main camera as their canvas camera.
                instance.GetComponent<Canvas>().worldCamera = Camera.main;
            }
            return instance;
        }
    }

    public static LoadingPanelController CreateAsChild(Canvas canvas, Transform parent)
    {
        if (instance != null)
        {
            // Any existing panel is destroyed so that Instance points to the one placed under
            // parent.
            Destroy(instance.gameObject);
        }

        instance = Instantiate<LoadingPanelController>(Resources.Load<LoadingPanelController>("LoadingPanel"));
        instance.transform.SetParent(parent, false);
        // With anchorMax at one and zero position and sizeDelta, the panel fills its parent as far
        // as the prefab's anchorMin allows.
        instance.GetComponent<RectTransform>().anchorMax = Vector2.one;
        instance.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        instance.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        return instance;
    }

    void Awake () {
        if (instance == null)
        {
            // Awake runs inside Instantiate, so a panel built by Instance registers itself here
            // before the getter assigns it.
            instance = this;
        }

        Instantiate(runnerPrefab, Vector3.zero, Quaternion.identity);

        Lang lang = LanguageManager.Instance.GetLang();
        loadingTxt.text = lang.getString("loading");
    }
}
