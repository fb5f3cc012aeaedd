/*
 * Controls the claim button for a level's first-time reward. SetLevel reads the level's progress
 * to choose between the enabled and disabled images. It makes the button clickable only when the
 * level is passed and the reward is still unclaimed. OnClick claims the reward, marks it claimed,
 * saves conquest progress, swaps the images and passes the reward to BoxConquest to display.
 * BoxConquest must be set before OnClick runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class LooseRewardController : MonoBehaviour
{
    [SerializeField]
    GameObject enabledImg;
    [SerializeField]
    GameObject disabledImg;
    [SerializeField]
    Button button;

    LooseReward reward;

    RewardBoxConquest boxConquest;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public RewardBoxConquest BoxConquest
    {
        get
        {
            return boxConquest;
        }
        set
        {
            boxConquest = value;
        }
    }

    public void SetLevel(LooseReward reward, TransitionBtn transitionBtn)
    {
        this.reward = reward;
        LevelProgress lvlProgress = reward.levelRelated.LevelProgress;
        // Once the reward is claimed the button is hidden. Before that it stays visible, but it is
        // only interactable after the level is passed.
        button.gameObject.SetActive(!lvlProgress.FirstRewardClaimed);
        enabledImg.SetActive(!lvlProgress.FirstRewardClaimed);
        disabledImg.SetActive(lvlProgress.FirstRewardClaimed);

        button.interactable = lvlProgress.Passed && !lvlProgress.FirstRewardClaimed;
    }

    public void OnClick()
    {
        LevelProgress lvlProgress = reward.levelRelated.LevelProgress;
        LevelReward lvlReward = reward.levelRelated.RewardFirstTime;
        lvlReward.ClaimReward();
        // The claimed flag is set before saving so the saved progress includes the claim.
        lvlProgress.FirstRewardClaimed = true;
        Persister.SaveConquestProgress();
        button.gameObject.SetActive(false);
        enabledImg.SetActive(false);
        disabledImg.SetActive(true);
        boxConquest.Reward = lvlReward;
        boxConquest.ShowReward();
    }
}
