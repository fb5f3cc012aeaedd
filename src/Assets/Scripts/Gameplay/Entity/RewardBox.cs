/*
 * Animates a reward box landing. On the first click it flashes a screen image, opens the box,
 * spawns one prize entry per reward resource and unit under a container, and posts
 * OnRewardClaimed. Reward and FlashImage must be assigned before the click, because the click
 * handler and ShowReward read them without null checks.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
public class RewardBox : MonoBehaviour
{
    [SerializeField]
    SpriteRenderer closed;
    [SerializeField]
    SpriteRenderer opened;
    [SerializeField]
    Transform shadow;
    [SerializeField]
    Transform prizesContainer;
    [SerializeField]
    ResourcePrizeController resourcePrizePrefab;
    [SerializeField]
    EntityPrizeController entityPrizePrefab;
    [SerializeField]
    float fadeOutDuration;
    LevelReward reward;
    Image flashImage;
    bool claimed;
    public float FadeOutDuration
    {
        get
        {
            return fadeOutDuration;
        }
    }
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
    // Start is called before the first frame update
    void Start()
    {
        // The box starts 7 units up and bounces down to local y 0 over one second. Over the same
        // second the shadow grows from 0.2 to full scale, so both land together.
        closed.transform.position = new Vector3(0, 7);
        opened.enabled = false;
        closed.transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBounce);
        shadow.localScale = Vector3.one * 0.2f;
        shadow.DOScale(1, 1).SetEase(Ease.OutBounce);
    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnMouseDown()
    {
        // The claimed flag makes any later click do nothing, even while the first flash is still
        // running.
        if (!claimed)
        {
            claimed = true;
            // The box swap, prize spawning and notification wait until the flash has fully faded
            // in after 0.5 seconds, so they happen behind it. The flash then fades out over
            // fadeOutDuration.
            flashImage.DOFade(1, 0.5f).OnComplete(() =>
            {
                flashImage.DOFade(0, fadeOutDuration).SetEase(Ease.InQuad);
                closed.enabled = false;
                opened.enabled = true;
                ShowReward();
                NotificationCenterCS.DefaultCenter.PostNotification(this, "OnRewardClaimed");
            });


        }
    }
    void ShowReward()
    {
        if (reward.ResourcesToAdd.Count > 0)
        {
            foreach (ResourceDetail resource in reward.ResourcesToAdd)
            {
                ResourcePrizeController listedResource = Instantiate(resourcePrizePrefab);
                // Passing false keeps the prefab's local layout relative to the container instead
                // of preserving its world position.
                listedResource.transform.SetParent(prizesContainer, false);
                listedResource.Resource = resource.Resource;
                listedResource.Amount = resource.Quantity;
            }
        }
        if (reward.UnitsToAdd.Count > 0)
        {
            foreach (UnitDetail unit in reward.UnitsToAdd)
            {
                EntityPrizeController listedUnit = Instantiate(entityPrizePrefab);
                listedUnit.transform.SetParent(prizesContainer, false);
                listedUnit.Entity = unit.EntityDataRelated;
                listedUnit.Amount = unit.Quantity;
            }
        }

    }

}
