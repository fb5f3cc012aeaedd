// Stand-in for NotificationCenterCS, an outside observer script the game copied in (its source is not in
// this repository): written from the game's calls. Observers register a method name; a posted notification
// calls that method on each live, active observer, passing the Notification when the method takes one.
// The centre lives on an object of the current scene, so a new scene starts with no observers.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotificationCenterCS : MonoBehaviour
{
    private static NotificationCenterCS defaultCenter;
    private readonly Dictionary<string, List<Component>> observers = new Dictionary<string, List<Component>>();

    public static NotificationCenterCS DefaultCenter
    {
        get
        {
            if (defaultCenter == null)
            {
                defaultCenter = new GameObject("Default Notification Center").AddComponent<NotificationCenterCS>();
            }
            return defaultCenter;
        }
    }

    public void AddObserver(Component observer, string name)
    {
        if (!observers.ContainsKey(name))
        {
            observers[name] = new List<Component>();
        }
        if (!observers[name].Contains(observer))
        {
            observers[name].Add(observer);
        }
    }

    public void PostNotification(Component aSender, string aName)
    {
        PostNotification(new Notification(aSender, aName));
    }

    public void PostNotification(Component aSender, string aName, Hashtable aData)
    {
        PostNotification(new Notification(aSender, aName, aData));
    }

    public void PostDelayedNotification(Component aSender, string aName, float delay)
    {
        StartCoroutine(PostLater(new Notification(aSender, aName), delay));
    }

    private IEnumerator PostLater(Notification notification, float delay)
    {
        yield return new WaitForSeconds(delay);
        PostNotification(notification);
    }

    public void PostNotification(Notification aNotification)
    {
        List<Component> list;
        if (!observers.TryGetValue(aNotification.name, out list))
        {
            return;
        }
        list.RemoveAll(observer => observer == null);
        foreach (Component observer in list.ToArray())
        {
            if (observer != null && observer.gameObject.activeInHierarchy)
            {
                Engine.CallMethod(observer, aNotification.name, aNotification);
            }
        }
    }

    public class Notification
    {
        public Component sender;
        public string name;
        public Hashtable data;

        public Notification(Component aSender, string aName) : this(aSender, aName, null) { }

        public Notification(Component aSender, string aName, Hashtable aData)
        {
            sender = aSender;
            name = aName;
            data = aData;
        }
    }
}
