// Stand-in of Unity's UI (Canvas, RectTransform, UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems), written for this project.
// Nothing is laid out or drawn: the components keep their state and raise their events as Unity's do, and the host's
// click, hover, exit, type and select commands stand in for the pointer and the keyboard (UnityStandIn.UIInput below).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }

        public Camera worldCamera { get; set; }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);

        // The pivot is Unity's default, the centre. The anchored position is the pivot's offset from the anchors'
        // reference point in the parent's rect; changing the anchors keeps it, as in Unity.
        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                return new Vector2(localPosition.x - reference.x, localPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set
            {
                Vector2 kept = anchoredPosition;
                m_AnchorMin = value;
                anchoredPosition = kept;
            }
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set
            {
                Vector2 kept = anchoredPosition;
                m_AnchorMax = value;
                anchoredPosition = kept;
            }
        }

        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

        // Unity's rule: the size is sizeDelta plus the part of the parent's size between the anchors.
        public Rect rect
        {
            get
            {
                float width = m_SizeDelta.x, height = m_SizeDelta.y;
                if (parent is RectTransform p)
                {
                    Rect outer = p.rect;
                    width += outer.width * (m_AnchorMax.x - m_AnchorMin.x);
                    height += outer.height * (m_AnchorMax.y - m_AnchorMin.y);
                }
                return new Rect(-width / 2f, -height / 2f, width, height);
            }
        }

        Vector2 AnchorReference()
        {
            if (!(parent is RectTransform p))
                return new Vector2(0f, 0f);
            Rect outer = p.rect;
            return new Vector2(outer.x + outer.width * (m_AnchorMin.x + m_AnchorMax.x) / 2f, outer.y + outer.height * (m_AnchorMin.y + m_AnchorMax.y) / 2f);
        }
    }
}

namespace UnityEngine.Events
{
    public enum PersistentListenerMode
    {
        EventDefined,
        Void,
        Object,
        Int,
        Float,
        String,
        Bool
    }

    // A call set in the inspector: serialized, so Instantiate copies it and points its target at the clone.
    [Serializable]
    class PersistentCall
    {
        public Object target;
        public string methodName;
        public PersistentListenerMode mode;
        public Object objectArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;

        static Type ConstantType(PersistentListenerMode mode)
        {
            switch (mode)
            {
                case PersistentListenerMode.Object: return typeof(Object);
                case PersistentListenerMode.Int: return typeof(int);
                case PersistentListenerMode.Float: return typeof(float);
                case PersistentListenerMode.String: return typeof(string);
                default: return typeof(bool);
            }
        }

        // The public method the inspector lists: by name, taking nothing, the event's arguments, or the one constant.
        public MethodInfo Find(Type[] eventArguments)
        {
            Type[] parameters = mode == PersistentListenerMode.Void ? Type.EmptyTypes
                : mode == PersistentListenerMode.EventDefined ? eventArguments
                : new[] { ConstantType(mode) };
            return target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == parameters.Length
                    && m.GetParameters().Select(p => p.ParameterType).Zip(parameters, (p, a) => p.IsAssignableFrom(a) || (mode == PersistentListenerMode.Object && typeof(Object).IsAssignableFrom(p))).All(ok => ok));
        }

        public void Invoke(object[] eventArguments, Type[] eventTypes)
        {
            if (target == null)
                return;
            MethodInfo method = Find(eventTypes);
            if (method == null)
                return;
            object[] args;
            switch (mode)
            {
                case PersistentListenerMode.Void: args = null; break;
                case PersistentListenerMode.EventDefined: args = eventArguments; break;
                case PersistentListenerMode.Object: args = new object[] { objectArgument != null && method.GetParameters()[0].ParameterType.IsInstanceOfType(objectArgument) ? objectArgument : null }; break;
                case PersistentListenerMode.Int: args = new object[] { intArgument }; break;
                case PersistentListenerMode.Float: args = new object[] { floatArgument }; break;
                case PersistentListenerMode.String: args = new object[] { stringArgument }; break;
                default: args = new object[] { boolArgument }; break;
            }
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] protected List<Delegate> runtimeCalls = new List<Delegate>();

        protected abstract Type[] ArgumentTypes { get; }

        // Stand-in of the inspector's "+" under an event: target's public method, called with no argument or, where it
        // takes the event's own arguments (a dynamic call), with those.
        public void AddPersistentListener(Object target, string methodName)
        {
            PersistentCall call = new PersistentCall { target = target, methodName = methodName, mode = PersistentListenerMode.EventDefined };
            if (ArgumentTypes.Length == 0 || call.Find(ArgumentTypes) == null)
                call.mode = PersistentListenerMode.Void;
            Add(call);
        }

        // The same with the one constant argument the inspector can give: a string, int, float, bool or Object.
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            PersistentCall call = new PersistentCall { target = target, methodName = methodName };
            switch (argument)
            {
                case Object o: call.mode = PersistentListenerMode.Object; call.objectArgument = o; break;
                case int i: call.mode = PersistentListenerMode.Int; call.intArgument = i; break;
                case float f: call.mode = PersistentListenerMode.Float; call.floatArgument = f; break;
                case string s: call.mode = PersistentListenerMode.String; call.stringArgument = s; break;
                case bool b: call.mode = PersistentListenerMode.Bool; call.boolArgument = b; break;
                default: throw new ArgumentException("the inspector cannot pass " + argument);
            }
            Add(call);
        }

        void Add(PersistentCall call)
        {
            if (call.target == null || call.Find(ArgumentTypes) == null)
                throw new ArgumentException("no public method " + call.methodName + " for " + call.mode + " on " + call.target);
            m_PersistentCalls.Add(call);
        }

        // Persistent calls first, then those added at run time, as Unity's call list runs them.
        protected void InvokePersistent(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToList())
                call.Invoke(args, ArgumentTypes);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        protected override Type[] ArgumentTypes => Type.EmptyTypes;

        public void AddListener(UnityAction call) => runtimeCalls.Add(call);

        public void Invoke()
        {
            InvokePersistent(null);
            foreach (UnityAction call in runtimeCalls.ToList())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        protected override Type[] ArgumentTypes => new[] { typeof(T0) };

        public void AddListener(UnityAction<T0> call) => runtimeCalls.Add(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in runtimeCalls.ToList())
                call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        /// <summary>
        /// The event system passed in is not kept, unlike Unity's BaseEventData, which holds it for
        /// the event's selected object and current input module.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }

        // Screen position of the pointer. Nothing lays the UI out, so the stand-in's UI events carry (0, 0).
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        [NonSerialized] GameObject selected;

        /// <summary>
        /// This only records the object: Unity's SetSelectedGameObject also sends a deselect event
        /// to the object selected before and a select event to the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => this.selected = selected;

        public static EventSystem current => FindObjectOfType<EventSystem>();

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);

        /// <summary>
        /// pointerId is ignored: the answer comes from UIInput alone and is true whenever the
        /// pointer is over an active object it last entered. Unity asks the input module about that
        /// pointer.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) => UnityStandIn.UIInput.PointerOver != null;

        // Every object under the pointer, the top one first: with no layout, the object the pointer last entered and
        // the objects above it that hold a graphic.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            for (GameObject go = UnityStandIn.UIInput.PointerOver; go != null; go = go.transform.parent?.gameObject)
                if (go.GetComponent<Graphic>() is Graphic g && g.isActiveAndEnabled)
                    raycastResults.Add(new RaycastResult { gameObject = go });
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = new Color(1f, 1f, 1f, 1f);

        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }

        public FontStyle fontStyle { get; set; }
    }

    public class Image : Graphic
    {
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>
        /// Only the interactable flag counts here. Unity's IsInteractable also turns false when a
        /// parent CanvasGroup disallows interaction.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;

        public virtual void Select()
        {
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>
        /// Any click counts here, because this stub's PointerEventData has no button. Unity's
        /// Button returns early unless the left button was clicked.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
                m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        /// <summary>
        /// As with Button, this stub does not check which button was clicked, while Unity's Toggle
        /// reacts only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        /// <summary>
        /// Setting minValue or maxValue leaves value as it is here. Unity's setters re-clamp value
        /// into the new range and raise onValueChanged if it moves, so value can sit outside the
        /// bounds until it is next set.
        /// </summary>
        public float minValue { get => m_MinValue; set => m_MinValue = value; }

        public float maxValue { get => m_MaxValue; set => m_MaxValue = value; }

        public virtual float value
        {
            get => m_Value;
            set
            {
                float clamped = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_Value == clamped)
                    return;
                m_Value = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value)
                    return;
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text { get => m_Text; set => m_Text = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get => m_Options; set => m_Options = value; }

        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                    return;
                m_Value = Math.Clamp(value, 0, m_Options.Count - 1);
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
                m_Options.Add(new OptionData(option));
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [NonSerialized] float verticalPosition = 1f;
        [NonSerialized] Vector2 scrollVelocity;

        // With no content laid out, the position and the scrolling speed are only kept: 1 is the top, 0 the bottom.
        public float verticalNormalizedPosition { get => verticalPosition; set => verticalPosition = Mathf.Clamp01(value); }

        public Vector2 velocity { get => scrollVelocity; set => scrollVelocity = value; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing;
        [SerializeField] RectOffset m_Padding = new RectOffset();

        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }

        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }

        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
    }

    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right;

        public int left { get => m_Left; set => m_Left = value; }

        public int right { get => m_Right; set => m_Right = value; }

        public int horizontal => m_Left + m_Right;
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }
}

namespace UnityStandIn
{
    // The stand-in's input module for the UI (Unity's StandaloneInputModule with ExecuteEvents): the host's click,
    // hover and exit commands come here. Nothing lays the UI out, so the pointer is over what it last entered.
    public static class UIInput
    {
        static readonly List<GameObject> hovered = new List<GameObject>();

        public static GameObject PointerOver => hovered.Count > 0 && hovered[0] != null && hovered[0].activeInHierarchy ? hovered[0] : null;

        public static void Reset()
        {
            hovered.Clear();
            pressed = null;
        }

        // Unity's HandlePointerExitAndEnter: the objects left (from the old target up to the common ancestor) get exit,
        // then the objects entered (from the new target up) get enter. A null target leaves everything.
        public static void Enter(GameObject target)
        {
            List<GameObject> chain = new List<GameObject>();
            for (Transform t = target?.transform; t != null; t = t.parent)
                chain.Add(t.gameObject);
            PointerEventData data = new PointerEventData(EventSystem.current);
            foreach (GameObject go in hovered.Where(h => !chain.Contains(h)).ToList())
                Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data));
            foreach (GameObject go in chain.Where(c => !hovered.Contains(c)).ToList())
                Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
            hovered.Clear();
            hovered.AddRange(chain);
        }

        // The pointer leaves the UI, if it was over target: exit to everything it had entered.
        public static void Exit(GameObject target)
        {
            if (hovered.Contains(target))
                Enter(null);
        }

        static GameObject pressed;

        // A left click on target: pointer-down to the first object up the hierarchy that takes it, pointer-up to the
        // pressed object, and the click to it if it is also the first that takes clicks. False if nothing took any.
        public static bool Click(GameObject target) => Press(target) && Release(target);

        // The button held down on target (pointer-down), until Release lets it go there
        public static bool Press(GameObject target)
        {
            GameObject down = Handler<IPointerDownHandler>(target);
            if (down != null)
                Execute<IPointerDownHandler>(down, h => h.OnPointerDown(new PointerEventData(EventSystem.current)));
            pressed = down ?? Handler<IPointerClickHandler>(target);
            return pressed != null;
        }

        public static bool Release(GameObject target)
        {
            GameObject was = pressed;
            pressed = null;
            if (was == null)
                return false;
            PointerEventData data = new PointerEventData(EventSystem.current);
            Execute<IPointerUpHandler>(was, h => h.OnPointerUp(data));
            if (was == Handler<IPointerClickHandler>(target))
                Execute<IPointerClickHandler>(was, h => h.OnPointerClick(data));
            return true;
        }

        static GameObject Handler<T>(GameObject target)
        {
            // target must not be null, since its transform is read here. Unity's
            // ExecuteEvents.GetEventHandler returns null for a null root.
            for (Transform t = target.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Any())
                    return t.gameObject;
            return null;
        }

        static IEnumerable<T> Handlers<T>(GameObject go) =>
            go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>();

        // Each handler on the object in turn; one that throws is logged, as Unity's ExecuteEvents does, and the rest run.
        static void Execute<T>(GameObject go, Action<T> call)
        {
            foreach (T handler in Handlers<T>(go).ToList())
            {
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
