// Plain stand-in for Unity (UI components, UnityEvent, event system), written from what the scripts call.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners()
        {
            calls.Clear();
        }

        protected void Fire(params object[] args)
        {
            foreach (Delegate d in calls.ToArray())
            {
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { Fire(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { Fire(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is not kept, unlike Unity, which stores it on the event data.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public GameObject pointerPress { get; set; }
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        private bool selecting;

        public GameObject currentSelectedGameObject { get; private set; }

        protected virtual void OnEnable()
        {
            current = this;
        }

        protected virtual void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        public bool alreadySelecting
        {
            get { return selecting; }
        }

        /// <summary>
        /// When a selection is already under way this returns silently; Unity logs an error for
        /// that case before returning.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selecting || selected == currentSelectedGameObject)
            {
                return;
            }
            selecting = true;
            var data = new BaseEventData(this);
            if (currentSelectedGameObject != null)
            {
                Handlers<IDeselectHandler>(currentSelectedGameObject).ForEach(h => h.OnDeselect(data));
            }
            currentSelectedGameObject = selected;
            if (selected != null)
            {
                Handlers<ISelectHandler>(selected).ForEach(h => h.OnSelect(data));
            }
            selecting = false;
        }

        internal static List<T> Handlers<T>(GameObject go)
        {
            var list = new List<T>();
            foreach (Component c in go.components)
            {
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
                {
                    list.Add(h);
                }
            }
            return list;
        }
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        internal static bool Allows(GameObject go, Func<CanvasGroup, bool> test)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !test(g))
                    {
                        return false;
                    }
                    if (g.enabled && g.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
        public TextAnchor alignment { get; set; }
    }

    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get; set; } = 1;
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode;
        public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;

        public static Navigation defaultNavigation
        {
            get { return new Navigation { mode = Mode.Automatic }; }
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
    {
        public bool interactable { get; set; } = true;
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;

        public virtual bool IsInteractable()
        {
            return interactable && CanvasGroup.Allows(gameObject, g => g.interactable);
        }

        public virtual void Select()
        {
            if (EventSystem.current != null && !EventSystem.current.alreadySelecting)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsInteractable() && navigation.mode != Navigation.Mode.None)
            {
                Select();
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float _value;

        /// <summary>
        /// Plain properties: unlike Unity's Slider, changing minValue or maxValue does not re-clamp
        /// value or fire onValueChanged.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public bool wholeNumbers { get; set; }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp(wholeNumbers ? Mathf.RoundToInt(value) : value, minValue, maxValue);
                if (v != _value)
                {
                    _value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public string text { get; set; } = "";
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        private Vector2 Free()
        {
            Rect view = (viewport != null ? viewport : (RectTransform)transform).rect;
            Rect own = content.rect;
            return new Vector2(own.width - view.width, own.height - view.height);
        }

        public float horizontalNormalizedPosition
        {
            get
            {
                float free = Free().x;
                return free <= 0 ? 0 : -content.anchoredPosition.x / free;
            }
            set
            {
                content.anchoredPosition = new Vector2(-value * Mathf.Max(0, Free().x), content.anchoredPosition.y);
                onValueChanged.Invoke(normalizedPosition);
            }
        }

        public float verticalNormalizedPosition
        {
            get
            {
                float free = Free().y;
                return free <= 0 ? (content.anchoredPosition.y > 0 ? 1 : 0) : 1 - content.anchoredPosition.y / free;
            }
            set
            {
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1 - value) * Mathf.Max(0, Free().y));
                onValueChanged.Invoke(normalizedPosition);
            }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                horizontalNormalizedPosition = value.x;
                verticalNormalizedPosition = value.y;
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            velocity = Vector2.zero;
        }

        /// <summary>
        /// The raw delta is added with no clamping or elasticity, unlike Unity's ScrollRect, whose
        /// movement type keeps content at the viewport's edges.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            Vector2 d = new Vector2(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0);
            content.anchoredPosition = content.anchoredPosition + d;
            velocity = Time.deltaTime > 0 ? d / Time.deltaTime : d;
            onValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();

        internal static void LayOut(Transform t)
        {
            if (t != null && t.GetComponent<LayoutGroup>() is LayoutGroup g && g.enabled)
            {
                g.Arrange();
            }
        }

        internal abstract void Arrange();
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }

        /// <summary>
        /// Unlike Unity, the group sets its own width to the children's total, a job Unity leaves
        /// to a ContentSizeFitter; only x positions are set, and child alignment, child sizes and
        /// the y axis are left alone.
        /// </summary>
        internal override void Arrange()
        {
            float x = padding.left;
            var rt = (RectTransform)transform;
            int n = 0;
            foreach (Transform c in transform)
            {
                LayoutElement le = c.GetComponent<LayoutElement>();
                if (c.destroyed || !c.gameObject.activeSelf || (le != null && le.ignoreLayout))
                {
                    continue;
                }
                var r = (RectTransform)c;
                float w = le != null && le.preferredWidth >= 0 ? le.preferredWidth : r.sizeDelta.x;
                x += n++ > 0 ? spacing : 0;
                r.localPosition.x = x + w * r.pivot.x;
                x += w;
            }
            rt.sizeDelta.x = x + padding.right;
        }
    }
}
