/*
 * Creates a UI text object under the given parent and destroys it 2 seconds later, returning the
 * component so that callers can style its Text first.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowMessage : MonoBehaviour
{
    private const float SHOWN_TIME = 2f;

    public Text Text { get; private set; }

    public static ShowMessage createMessage(string text, Canvas canvas)
    {
        return createMessage(text, canvas.transform);
    }

    public static ShowMessage createMessage(string text, Transform parent)
    {
        GameObject messageObject = new GameObject("Message");
        // The RectTransform is added before SetParent so that the object is a UI element, and
        // false keeps its local values rather than its world position.
        messageObject.AddComponent<RectTransform>();
        messageObject.transform.SetParent(parent, false);
        ShowMessage message = messageObject.AddComponent<ShowMessage>();
        message.Text = messageObject.AddComponent<Text>();
        message.Text.text = text;
        Destroy(messageObject, SHOWN_TIME);
        return message;
    }
}
