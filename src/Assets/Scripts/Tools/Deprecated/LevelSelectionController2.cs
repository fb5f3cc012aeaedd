/*
 * When it starts, this controller fills a container with one LevelStarter button for each level of
 * the region stored under the "RegionSelected" preference, which defaults to "GUERRILLA". Any
 * existing slots are removed first. Each button is given its level and the shared transition
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectionController2 : MonoBehaviour
{
    public Transform btnsContainer;
    public TransitionBtn transitionBtn;

    public LevelStarter levelBtnPrefab;

    // Start is called before the first frame update
    void Start()
    {
        cleanExistingSlot();

        string region = PlayerPrefs.GetString("RegionSelected", "GUERRILLA");

        LevelData[] levels = LevelData.getLevelsForZone(RegionController.getKeyRegion(region));

        LevelStarter btn;

        foreach (LevelData level in levels)
        {
            btn = Instantiate(levelBtnPrefab);
            btn.SetLevel(level, transitionBtn);
            btn.transform.SetParent(btnsContainer);
            // SetParent keeps the world transform by default, so the scale is reset to one to undo
            // the parent's compensation.
            btn.transform.localScale = Vector3.one;
        }


    }

    public void cleanExistingSlot()
    {
        foreach (Transform slot in btnsContainer)
        {
            // Destroy is deferred until the end of the frame, so the old slots remain children
            // until then.
            Destroy(slot.gameObject);
        }
    }


}
