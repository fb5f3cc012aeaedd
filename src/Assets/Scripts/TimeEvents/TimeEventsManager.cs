/*
 * Runs callbacks at given play times. Play time only counts while the game is neither paused nor
 * finished and at least one unit has been deployed. Registered events are kept sorted by time, and
 * nextEvent always points at the earliest one.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(GameManager))]
public class TimeEventsManager : MonoBehaviour
{
    /// <summary>
    /// Found lazily in the scene on first access to Instance.
    /// </summary>
    private static TimeEventsManager instance;
    
    public delegate void timeEventCallback();
    private GameManager gameManager;

    private class TimeEvent : System.IComparable
    {
        private float eventTime;
        private timeEventCallback callback;
        
        public float EventTime
        {
            get { return eventTime; }
        }

        public timeEventCallback Callback
        {
            get { return callback; }
        }

        public TimeEvent(float eventTime, timeEventCallback callback)
        {
            this.eventTime = eventTime;
            this.callback = callback;
        }

        public int CompareTo(object obj)
        {
            if(obj is TimeEvent)
                return this.eventTime.CompareTo(((TimeEvent) obj).eventTime);
            
            // Non-TimeEvent objects sort after any event.
            return -1;
        }
    }
    
    public static TimeEventsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType<TimeEventsManager>();
            }
            return instance;
        }
    }
    
    private float timePlayed;
    private List<TimeEvent> registeredEvents = new List<TimeEvent>();

    public float TimePlayed
    {
        get { return timePlayed; }
    }

    private TimeEvent nextEvent;

    void Awake()
    {
        this.gameManager = this.GetComponent<GameManager>();
    }

    // Update is called once per frame
    void Update () {
		if(!this.gameManager.IsPaused && !this.gameManager.IsFinished && this.gameManager.UnitsDeployed > 0)
        {
            this.timePlayed += Time.deltaTime;

            // At most one event fires per frame; if several are due, the rest fire on the next
            // frames in time order.
            if(this.nextEvent != null && timePlayed >= this.nextEvent.EventTime)
            {

                // The callback runs before the event is removed, so a callback that registers a
                // new event sorts it in with this one still present.
                this.nextEvent.Callback.Invoke();
                this.registeredEvents.Remove(this.nextEvent);

                if (this.registeredEvents.Count > 0)
                {
                    this.nextEvent = this.registeredEvents[0];
                }
                else
                {
                    this.nextEvent = null;
                }
            }
        }
	}

    /// <summary>
    /// Expressed in seconds since the first enemy was deployed on the level
    /// </summary>
    /// <param name="eventTime">Event time.</param>
    /// <param name="callback">Callback.</param>
    public void RegisterEventCallback(float eventTime, timeEventCallback callback)
    {
        // An event whose time has already passed fires on the next counting frame. Sorting after
        // each add keeps index 0 the earliest; List.Sort is unstable, so events with equal times
        // may fire in either order.
        TimeEvent te = new TimeEvent(eventTime, callback);
        this.registeredEvents.Add(te);
        this.registeredEvents.Sort();
        this.nextEvent = this.registeredEvents[0];
    }
}
