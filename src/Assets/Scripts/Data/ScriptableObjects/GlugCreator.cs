/*
 * Produces the glug resource over time. The available amount grows from the last checkpoint at
 * glugPerMinute up to maxAmount, and Recollect moves it into ResourcesInventory and restarts the
 * count.
 */
using System;
using UnityEngine;

public class GlugCreator : MonoBehaviour, ISerializationCallbackReceiver 
{
    [SerializeField]
    private DateTime checkPoint;

    /// <summary>
    /// Mirrors checkPoint in a form Unity can serialize, and OnAfterDeserialize rebuilds checkPoint
    /// from it when its year is above zero.
    /// </summary>
    [SerializeField]
    private GUIDateTime checkPointForGUI;

    [SerializeField]
    private Resource glug;

    [SerializeField]
    private int maxAmount = 100;

    [SerializeField]
    private float glugPerMinute = 10;

    public DateTime CheckPoint
    {
        get { return checkPoint; }
        set
        {
            checkPoint = value;
            checkPointForGUI = new GUIDateTime(checkPoint);
        }
    }

    [SerializeField]
    public int Amount
    {
        get {
            float currentSeconds = TimeManager.calcDifferenceToCurrentTime(CheckPoint);
            // For example, 90 seconds at 10 per minute gives 15, and the result is cut off at
            // MaxAmount.
            return (int)Math.Min(currentSeconds * glugPerMinute / 60, MaxAmount);
        }
    }

    public int MaxAmount
    {
        get
        {
            return maxAmount;
        }
    }

    public void Recollect()
    {
        ResourcesInventory resourcesInventory = ResourcesInventory.getResourcesInventory();
        // Amount is read before the checkpoint moves, because afterwards it would be close to
        // zero.
        int glugAmount = Amount;
        CheckPoint = DateTime.Now;
        resourcesInventory.addResource(glug, glugAmount);
    }

    public override string ToString()
    {
        return checkPoint.Ticks.ToString();
    }

    public void ParseAndSet(string data)
    {
        CheckPoint = new DateTime(long.Parse(data));
    }

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
        if (checkPointForGUI.year > 0)
        {
            checkPoint = new DateTime(checkPointForGUI.year, checkPointForGUI.month, checkPointForGUI.day, checkPointForGUI.hours, checkPointForGUI.minutes, checkPointForGUI.seconds, checkPointForGUI.miliseconds);
        }
    }
}
