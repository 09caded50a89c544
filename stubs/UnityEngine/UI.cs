// Stand-in for Unity's UI package (UnityEngine.UI and UnityEngine.EventSystems): plain components that hold
// what the scripts and the scene set on them; nothing is drawn, and the host raises the buttons' and the
// event triggers' calls.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public float value;
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        [SerializeField] float m_Value;
        /// <summary>Setting a new value raises onValueChanged, as a drag of the bar does.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class Canvas : Behaviour { }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }

    public class AspectRatioFitter : Behaviour
    {
        public float aspectRatio = 1f;
    }

    /// <summary>Lays its active children out in a row, spacing apart, when enabled and each frame.</summary>
    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public float spacing;

        void OnEnable() => LateUpdate();

        void LateUpdate()
        {
            int i = 0;
            foreach (Transform child in transform.Cast<Transform>().Where(c => c.gameObject.activeSelf))
            {
                Vector3 p = child.localPosition;
                child.localPosition = new Vector3(i++ * spacing, p.y, p.z);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject;
        void OnEnable() => current = this;
        void OnDisable() { if (current == this) current = null; }
    }

    public enum EventTriggerType { PointerDown, PointerUp, PointerClick, BeginDrag, EndDrag }

    /// <summary>Holds the calls that the editor wires to pointer events on its object; the host raises them.</summary>
    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData : BaseEventData
    {
        public RaycastResult pointerCurrentRaycast;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}
