/*
 * Fills a container with one prize view per resource and per unit in the assigned LevelReward,
 * removing the prizes shown before. Reward must be set before ShowReward is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardPreview : MonoBehaviour {
    [SerializeField]
    Transform prizesContainer;
    [SerializeField]
    ResourcePrizeController resourcePrizePrefab;
    [SerializeField]
    EntityPrizeController entityPrizePrefab;

    LevelReward reward;

    public LevelReward Reward {
        set {
            reward = value;
        } get {
            return reward;
        }
    }

    public void ShowReward() {
        // First clear the list
        prizesContainer.getAllChildren(true).ForEach(
                obj => Destroy(obj.gameObject)
                );

        // Add resources
        if (reward.ResourcesToAdd.Count > 0) {
            // Old prizes are destroyed only at the end of the frame, so during this call they
            // still sit in the container beside the new ones.
            foreach (ResourceDetail item in reward.ResourcesToAdd) {
                // Passing false to SetParent keeps the prefab's local position and scale instead
                // of its world placement.
                ResourcePrizeController prize = Instantiate(resourcePrizePrefab);
                prize.transform.SetParent(prizesContainer, false);
                prize.Resource = item.Resource;
                prize.Amount = item.Quantity;
            }
        }

        // Add units
        if (reward.UnitsToAdd.Count > 0) {
            foreach (UnitDetail item in reward.UnitsToAdd) {
                EntityPrizeController prize = Instantiate(entityPrizePrefab);
                prize.transform.SetParent(prizesContainer, false);
                prize.Entity = item.EntityDataRelated;
                prize.Amount = item.Quantity;
            }
        }
    }
}
