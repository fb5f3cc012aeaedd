/*
 * Shows the dropped zombie's icon for a given human and hides the flag once that human is reported
 * killed through the notification center.
 */
using UnityEngine;

public class ZombieDropFlag : MonoBehaviour
{
    [SerializeField]
    SpriteRenderer zombieIconRenderer;
    [SerializeField]
    GameObject flagGO;
    Entity human;

    public void SetHuman(Entity human)
    {
        this.human = human;
        zombieIconRenderer.sprite = human.ZombieDropped.EntityDataRelated.Icon.IconIdle;
        NotificationCenterCS.DefaultCenter.AddObserver(this, "OnEnemyKilled");
    }

    public void OnEnemyKilled(NotificationCenterCS.Notification notification)
    {
        // Any sender that is not an Entity makes this cast throw.
        Entity entity = (Entity)notification.sender;
        if (entity == human)
        {
            flagGO.SetActive(false);
        }
    }
}
