/*
 * Shows a countdown for a level's destroy-before-time objective. After "OnEnemiesLoaded" it finds
 * the first such objective and shows the container only if one exists. Each frame it computes the
 * seconds left from the objective's limit and TimeEventsManager's played time, and reports the
 * remaining fraction to LevelLoading. At ten seconds it starts looping scale and colour tweens. It
 * stops them at zero or when the game finishes, and then stops tracking the objective.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RemainingTimeController : MonoBehaviour
{
    [SerializeField] private Text remainingTimeTxt;

    private float remainingTime;

    [SerializeField]
    private GameObject remainingTimeContainer;

    [SerializeField]
    private GameObjectivesController objectivesController;

    private Objective timeObjective;

    private Tween warningTween;
    private Tween warningColorTween;

    public float RemainingTime
    {
        get { return remainingTime; }
        set
        {
            // The text is rewritten only when the whole second shown changes. For example, 9.9 to
            // 9.2 both round up to 10 and keep the text, while 9.0 shows 9.
            int oldInt = Mathf.CeilToInt(remainingTime);
            remainingTime = value;
            int newInt = Mathf.CeilToInt(remainingTime);
            if (oldInt != newInt)
                remainingTimeTxt.text = StringUtils.parseTime(newInt).ToString();
        }
    }

    // Use this for initialization
    void Start ()
	{
	    remainingTimeContainer.SetActive(false);
        NotificationCenterCS.DefaultCenter.AddObserver(this, "OnEnemiesLoaded");
    }
	
	// Update is called once per frame
	void Update () {
	    if (timeObjective != null)
	    {
	        // With Param1 at 60 and 45.3 seconds played, this gives 14.7. With 70 seconds played,
	        // it clamps to 0.
	        RemainingTime = Mathf.Clamp(timeObjective.Param1 - TimeEventsManager.Instance.TimePlayed, 0f, timeObjective.Param1);
            // Sends the fraction left, which is 14.7 / 60, or about 0.245, in the example.
            LevelLoading.Instance.UpdateTimeRemaining(RemainingTime / timeObjective.Param1);
	        if (RemainingTime <= 10f && warningTween == null)
	        {
	            // SetUpdate(true) lets both infinite yoyo tweens run independently of
	            // Time.timeScale.
	            warningTween = remainingTimeContainer.transform.DOScale(1.1f, 0.3f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCirc).SetUpdate(true);
	            warningColorTween = remainingTimeTxt.DOColor(Color.red, 0.6f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetUpdate(true);
            }


            else if(remainingTime <= 0f && warningTween != null)
            {
                StopTween();
                remainingTimeTxt.color = Color.red;
                timeObjective = null;
            }
	        else if (GameManager.Instance.IsFinished)
	        {
                StopTween();
                timeObjective = null;
            }
                
	    }
	}

    public void OnEnemiesLoaded()
    {
        timeObjective = objectivesController.objectives.Find(obj => obj.Type == ObjectiveType.DESTROY_BEFORE_TIME);
        remainingTimeContainer.SetActive(timeObjective != null);
    }

    void StopTween()
    {
        // Kill(false) stops the tweens without jumping to their end values, so the scale and
        // colour are reset by hand.
        warningTween.Kill(false);
        warningColorTween.Kill(false);
        remainingTimeContainer.transform.localScale = Vector3.one;
        remainingTimeTxt.color = Color.white;
        warningTween = null;
    }
}
