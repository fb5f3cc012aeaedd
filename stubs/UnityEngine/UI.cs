// Stand-in for Unity's UI (UnityEngine.UI), event system (UnityEngine.EventSystems) and UnityEngine.Events:
// the components keep their values; clicks, drags and pointer hits are delivered as Unity's event system does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>
    /// Unlike Unity, persistent listeners are found by method name through reflection, and one
    /// aimed at a GameObject may fall back to its scripts; pointer events are sent by Click, Drag
    /// and Hover in one step rather than from real input.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener saved in a scene or prefab: the target object, the method's name and an optional fixed argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public string argument;
        public Object objectArgument;

        /// <summary>Calls the method on the target (on a GameObject: its own, else the first of its scripts that has it).</summary>
        internal void Invoke(object dynamicArgument)
        {
            if (target == null) return;
            object receiver = target;
            MethodInfo m = Engine.FindMethod(target.GetType(), method);
            if (m == null && target is GameObject go)
                foreach (Component c in go.components)
                    if (c is MonoBehaviour && (m = Engine.FindMethod(c.GetType(), method)) != null) { receiver = c; break; }
            if (m == null) { Debug.LogError("Persistent listener: no method " + method + " on " + target.name); return; }
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { Argument(ps[0].ParameterType, dynamicArgument) };
            UnityEvent.Guard(() => { try { m.Invoke(receiver, args); } catch (TargetInvocationException ex) { throw ex.InnerException ?? ex; } });
        }

        object Argument(Type type, object dynamicArgument)
        {
            if (objectArgument != null)
                return objectArgument is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : objectArgument;
            if (!string.IsNullOrEmpty(argument))
                return type.IsEnum ? Enum.Parse(type, argument) : Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
            return dynamicArgument;
        }
    }

    /// <summary>The saved (persistent) calls of an event; Instantiate copies them, re-pointed into the copy.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        public void AddPersistentCall(Object target, string method, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, method = method, objectArgument = argument as Object,
                argument = argument is Object || argument == null ? null : Convert.ToString(argument, CultureInfo.InvariantCulture) });
        }
        protected void InvokePersistent(object dynamicArgument) { foreach (PersistentCall p in m_PersistentCalls.ToArray()) p.Invoke(dynamicArgument); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { InvokePersistent(null); foreach (UnityAction c in calls.ToArray()) Guard(() => c()); }
        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception ex) { Engine.LogException(ex); }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> c in calls.ToArray()) UnityEvent.Guard(() => c(arg0)); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    public class BaseEventData { public BaseEventData(EventSystem eventSystem) { } }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        /// <summary>
        /// Always the main camera here; Unity gives the camera of the raycaster that hit, which is
        /// null for a screen-space overlay canvas.
        /// </summary>
        public Camera pressEventCamera { get { return Camera.main; } }
    }

    /// <summary>
    /// Only four of Unity's trigger types exist, with Unity's numbers, so an EventTrigger here
    /// answers only enter, exit, drag and end drag.
    /// </summary>
    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, Drag = 5, EndDrag = 14 }

    /// <summary>Sends the pointer events it receives to the persistent calls saved for that event id.</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable] public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
        public List<Entry> triggers = new List<Entry>();
        void Execute(EventTriggerType id, BaseEventData data) { foreach (Entry e in triggers.Where(t => t.eventID == id).ToArray()) e.callback.Invoke(data); }
        public void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
        public void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
        public void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance;
    }

    public abstract class UIBehaviour : MonoBehaviour { public virtual bool IsActive() { return isActiveAndEnabled; } }

    public class EventSystem : UIBehaviour
    {
        static EventSystem currentSystem;
        public static EventSystem current { get { return currentSystem != null ? currentSystem : FindObjectOfType<EventSystem>(); } set { currentSystem = value; } }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        /// <summary>Unity's ExecuteEvents.ExecuteHierarchy: the first object up from the target with an active handler takes the event.</summary>
        static bool Execute<T>(GameObject target, Action<T> call) where T : class
        {
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
            {
                var handlers = t.gameObject.components.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
                if (handlers.Length == 0) continue;
                foreach (T h in handlers) UnityEvent.Guard(() => call(h));
                return true;
            }
            return false;
        }

        static PointerEventData Pointer(GameObject over)
        {
            var data = new PointerEventData(current) { position = Camera.ToScreen(over.transform.position), pointerEnter = over, pointerPress = over };
            Input.mousePositionValue = data.position;
            return data;
        }

        internal static void Click(GameObject target)
        {
            PointerEventData data = Pointer(target);
            Execute<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
            Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Execute<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        internal static void Drag(GameObject source, GameObject target)
        {
            PointerEventData data = Pointer(source);
            data.pointerDrag = source;
            Execute<IPointerDownHandler>(source, h => h.OnPointerDown(data));
            Execute<IBeginDragHandler>(source, h => h.OnBeginDrag(data));
            data.position = Camera.ToScreen(target.transform.position);
            Input.mousePositionValue = data.position;
            data.pointerEnter = target;
            Execute<IDragHandler>(source, h => h.OnDrag(data));
            Execute<IPointerUpHandler>(source, h => h.OnPointerUp(data));
            Execute<IDropHandler>(target, h => h.OnDrop(data));
            Execute<IEndDragHandler>(source, h => h.OnEndDrag(data));
        }

        static GameObject hovered;
        /// <summary>The pointer moves onto the object: the one it was over gets PointerExit, the new one PointerEnter.</summary>
        internal static void Hover(GameObject target)
        {
            PointerEventData data = Pointer(target);
            if (hovered != null) Execute<IPointerExitHandler>(hovered, h => h.OnPointerExit(data));
            hovered = target;
            Execute<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
        }

        /// <summary>The mouse moves onto a collider's object, is pressed and released there, and leaves.</summary>
        internal static void MouseOn(GameObject target)
        {
            Input.mousePositionValue = Camera.ToScreen(target.transform.position);
            foreach (string message in new[] { "OnMouseEnter", "OnMouseOver", "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton", "OnMouseExit" })
                foreach (Component c in target.components.ToArray())
                    if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Engine.CallMethod(c, message);
        }
    }
}

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public static ColorBlock defaultColorBlock
        {
            get { return new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white, disabledColor = Color.gray }; }
        }
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public abstract class Graphic : UIBehaviour
    {
        public Color m_Color = Color.white;
        public Material m_Material;
        public bool m_RaycastTarget = true;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        /// <summary>
        /// Does nothing here; Unity resizes the rect to the sprite's or texture's own size.
        /// </summary>
        public virtual void SetNativeSize() { }
        /// <summary>
        /// Sets the alpha of color at once, ignoring duration and ignoreTimeScale; Unity fades the
        /// canvas renderer's alpha over time and leaves color alone.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { Color c = color; c.a = alpha; color = c; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string m_Text = "";
        public int m_FontSize = 14;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite m_Sprite;
        public float m_FillAmount = 1f;
        public Type type;
        public bool preserveAspect;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic { }

    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        public SpriteState m_SpriteState;
        public Graphic m_TargetGraphic;
        public bool m_Interactable = true;
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        /// <summary>
        /// Checks only its own flag; Unity also returns false under a parent CanvasGroup that is
        /// not interactable.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable; }
        /// <summary>
        /// Empty here, so hovering changes no colour or sprite as Unity's transitions would.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup m_Group;
        public bool m_IsOn;
        public ToggleGroup group
        {
            get { return m_Group; }
            set { m_Group = value; if (value != null && m_IsOn) value.NotifyToggleOn(this); }
        }
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && m_Group != null) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (m_IsOn && m_Group != null && !m_Group.allowSwitchOff) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        internal void NotifyToggleOn(Toggle on)
        {
            foreach (Toggle t in FindObjectsOfType<Toggle>().Where(t => t.group == this && t != on)) t.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1f;
        public float m_Value;
        public virtual float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (m_Value == v) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        /// <summary>
        /// Options are plain strings here, where Unity holds OptionData entries with text and
        /// image.
        /// </summary>
        public List<string> options = new List<string>();
        public int m_Value;
        public Text m_CaptionText;
        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public int value
        {
            get { return m_Value; }
            set { if (m_Value == value) return; m_Value = value; RefreshShownValue(); onValueChanged.Invoke(value); }
        }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void AddOptions(List<string> newOptions) { options.AddRange(newOptions); RefreshShownValue(); }
        /// <summary>The caption shows the chosen option's text.</summary>
        public void RefreshShownValue() { if (m_CaptionText != null) m_CaptionText.text = m_Value < options.Count ? options[m_Value] : ""; }
    }

    public class CanvasScaler : UIBehaviour { public float dynamicPixelsPerUnit = 1f; }
    public class GridLayoutGroup : UIBehaviour { public int constraintCount = 2; }
    public class Mask : UIBehaviour { public bool showMaskGraphic = true; }

    public class GraphicRaycaster : UIBehaviour
    {
        /// <summary>The active graphics of this canvas under the pointer, front (last drawn) first.</summary>
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Vector3 world = Camera.ToWorld(eventData.position);
            var hits = GetComponentsInChildren<Graphic>()
                .Where(g => g.isActiveAndEnabled && g.raycastTarget && g.rectTransform != null && g.rectTransform.Contains(world))
                .Reverse();
            // Each result gets only its object, with distance 0; Unity also fills in depth,
            // sorting order and the module that hit.
            foreach (Graphic g in hits) resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
        }
    }
}
