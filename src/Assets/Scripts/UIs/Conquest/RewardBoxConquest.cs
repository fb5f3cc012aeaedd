/*
 * Displays a LevelReward as a row of prize widgets. ShowReward activates the box and empties
 * prizesContainer. It then instantiates one resource prize for each ResourcesToAdd entry and one
 * entity prize for each UnitsToAdd entry, copying each item and quantity. Reward must be assigned
 * before ShowReward is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardBoxConquest : MonoBehaviour {

    [SerializeField]
    private Transform prizesContainer;

    [SerializeField]
    private ResourcePrizeController resourcePrizePrefab;

    [SerializeField]
    private EntityPrizeController entityPrizePrefab;

    private LevelReward reward;

    private Image flashImage;

    private bool claimed = false;

    public LevelReward Reward
    {
        get
        {
            return reward;
        }

        set
        {
            reward = value;
        }
    }

    public Image FlashImage
    {
        get
        {
            return flashImage;
        }

        set
        {
            flashImage = value;
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ShowReward()
    {
        gameObject.SetActive(true);

        // Destroy is deferred to the end of the frame, so the old prizes vanish then while the new
        // ones below are added to the same container.
        Clear();

        if(reward.ResourcesToAdd.Count > 0)
        {
            ResourcePrizeController resPrizeCont;
            foreach (ResourceDetail resDet in reward.ResourcesToAdd)
            {
                resPrizeCont = Instantiate(resourcePrizePrefab);
                // Passing false keeps the prefab's local position, rotation and scale instead of
                // preserving its world placement under the container.
                resPrizeCont.transform.SetParent(prizesContainer, false);
                resPrizeCont.Resource = resDet.Resource;
                resPrizeCont.Amount = resDet.Quantity;
            }
        }

        if (reward.UnitsToAdd.Count > 0)
        {
            EntityPrizeController enPrizeCont;
            foreach (UnitDetail unitDet in reward.UnitsToAdd)
            {
                enPrizeCont = Instantiate(entityPrizePrefab);
                enPrizeCont.transform.SetParent(prizesContainer, false);
                enPrizeCont.Entity = unitDet.EntityDataRelated;
                enPrizeCont.Amount = unitDet.Quantity;
            }
        }
    }

    public void Clear()
    {
        foreach (Transform child in prizesContainer)
        {
            Destroy(child.gameObject);
        }
    }
}
