/*
 * Builds the region map at startup. For each spline, it walks the curve details in order and
 * places a zombie base, level button or reward at the control point where each curve starts. It
 * then scatters path dots along the segment to the next point. Dots use the unavailable prefab
 * when the next point is a locked or unreachable level, or a reward whose level is not passed.
 * Escape, or a call to Exit, returns to the main menu and fades out the music bus.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapBuilder : MonoBehaviour
{
    public List<BezierSplineDetail> splines;
    public TransitionBtn transitionBtn;
    public RewardBoxConquest rewardBoxConquest;

    public GameObject zombieBasePrefab;
    public LevelStarter levelPassedPrefab;
    public LevelStarter levelUnfinishedPrefab;
    public LevelStarter bossPassedPrefab;
    public LevelStarter bossUnfinishedPrefab;
    public LooseRewardController rewardPrefab;

    public GameObject pathAvailableDotPrefab;
    public GameObject pathUnavailableDotPrefab;
    public float pathDotDistance;
    public Transform dotsContainer;

    /// <summary>
    /// Levels already placed, so a level referenced from several curve details gets only one
    /// button.
    /// </summary>
    HashSet<LevelData> levelsSet = new HashSet<LevelData>();

    // Start is called before the first frame update
    void Start()
    {
        // Falls back to GUERRILLA when no region was stored.
        string region = PlayerPrefs.GetString("RegionSelected", "GUERRILLA");

        LevelData[] levels = LevelData.getLevelsForZone(RegionController.getKeyRegion(region));

        foreach (BezierSplineDetail splineDetail in splines)
        {
            
            GameObject gObj;
            LooseRewardController looseRew;
            LevelStarter level;
            LevelProgress levelProgress;

            BezierSpline spline = splineDetail.spline;

            // Control point index for the current detail; it grows by 3 per detail, so details map
            // to points 0, 3, 6 and so on.
            int endPointIndex = 0;
            // Arc length of the earlier curves, used to turn dot offsets into a fraction of the
            // whole spline.
            float currentLength = 0;
            float fullCurveLength = spline.CalculateSplineLength();

            for (int i = 0; i < splineDetail.curvesRelated.Count; i++)
            {

                BezierCurveDetail curve = splineDetail.curvesRelated[i];
                // Null for the last detail; it is only read inside the i < Count - 1 branch, which
                // that detail never enters.
                BezierCurveDetail curveNext = i < splineDetail.curvesRelated.Count - 1 ? splineDetail.curvesRelated[i + 1] : null;

                if (curve.IsStartingPoint())
                {
                    gObj = Instantiate(zombieBasePrefab);
                    gObj.transform.SetParent(spline.transform);
                    gObj.transform.localPosition = spline.GetControlPoint(endPointIndex);
                    gObj.transform.localScale = Vector3.one;
                }
                else if (curve.IsLevelPoint())
                {
                    LevelData level2show = curve.LevelRelated;
                    if (!levelsSet.Contains(level2show))
                    {
                        levelsSet.Add(level2show);
                        if (level2show.LevelProgress.Passed)
                        {
                            level = Instantiate(level2show.IsBossLevel ? bossPassedPrefab : levelPassedPrefab);
                        }
                        else
                        {
                            level = Instantiate(level2show.IsBossLevel ? bossUnfinishedPrefab : levelUnfinishedPrefab);
                        }
                        level.SetLevel(level2show, transitionBtn);

                        level.transform.SetParent(spline.transform);
                        level.transform.localPosition = spline.GetControlPoint(endPointIndex);
                        level.transform.localScale = Vector3.one;
                    }
                }
                else if (curve.IsRewardPoint())
                {
                    looseRew = Instantiate(rewardPrefab);
                    looseRew.SetLevel(curve.Reward, transitionBtn);
                    looseRew.transform.SetParent(spline.transform);
                    looseRew.transform.localPosition = spline.GetControlPoint(endPointIndex);
                    looseRew.transform.localScale = Vector3.one;
                    looseRew.BoxConquest = rewardBoxConquest;
                }

                // The last detail has no following segment, so it gets no dots.
                if (i < splineDetail.curvesRelated.Count - 1)
                {
                    float curveLength = spline.CalculateCurveLength(endPointIndex);
                    // Truncates toward zero: curveLength 10 with pathDotDistance 3 gives 3, and
                    // the loop from j = 1 places dots at 3 and 6 along the curve, skipping the
                    // curve's start.
                    int pathDotsQuantity = (int)(curveLength / pathDotDistance);

                    // The colour of the dots depends on the point they lead to: a locked level,
                    // unmet improvement requirements, or a reward whose level is not passed makes
                    // the path unavailable.
                    bool playerCantFollowPath = curveNext.IsLevelPoint() && (curveNext.LevelRelated.LevelProgress.Locked || !GameProgress.getGameProgress().areUnitImprovementsReached(curveNext.LevelRelated.ImprovementRequirements))
                        || curveNext.IsRewardPoint() && !curveNext.Reward.levelRelated.LevelProgress.Passed;

                    for (int j = 1; j < pathDotsQuantity; j++)
                    {
                        Transform dotTransform = Instantiate(playerCantFollowPath ? pathUnavailableDotPrefab : pathAvailableDotPrefab, dotsContainer).transform;
                        // GetPointProportionalLength takes a fraction of the full spline, so
                        // currentLength shifts each dot to this curve's part of it.
                        Vector3 pathDotPosition = spline.GetPointProportionalLength((currentLength + (j * pathDotDistance)) / fullCurveLength);
                        dotTransform.transform.position = pathDotPosition;
                    }

                    currentLength += curveLength;
                }

                endPointIndex += 3;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Exit();
        }
    }

    public void Exit()
    {
        SceneManager.LoadScene("MainMenu");
        FMODUnity.RuntimeManager.GetBus("bus:/Music").stopAllEvents(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
}
