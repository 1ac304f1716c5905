// Stand-in for Unity's UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems and TextMeshPro (no rendering):
// components keep their text, colour, sprite and value; events call their listeners; the host taps and selects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>
    /// Keeps component state in fields with no rendering: each Invoke calls a copy of the listener
    /// list, so listeners added during a call run from the next call on, and the slider clamps
    /// values into its range, firing onValueChanged only when the clamped value changes.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> listeners;

        public void AddListener(UnityAction call)
        {
            (listeners ?? (listeners = new List<UnityAction>())).Add(call);
        }

        public void Invoke()
        {
            if (listeners == null)
            {
                return;
            }
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] List<UnityAction<T0>> listeners;

        public void AddListener(UnityAction<T0> call)
        {
            (listeners ?? (listeners = new List<UnityAction<T0>>())).Add(call);
        }

        public void Invoke(T0 arg0)
        {
            if (listeners == null)
            {
                return;
            }
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : MonoBehaviour
    {
        [SerializeField] float m_MinValue = 0;
        [SerializeField] float m_MaxValue = 1;
        [SerializeField] float m_Value = 0;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                this.value = m_Value;
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                this.value = m_Value;
            }
        }

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = value < m_MinValue ? m_MinValue : value > m_MaxValue ? m_MaxValue : value;
                if (v == m_Value)
                {
                    return;
                }
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// In this stub selection only stores the object, whereas Unity's EventSystem also sends
        /// deselect and select events to the old and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        void OnEnable()
        {
            if (current == null)
            {
                current = this;
            }
        }

        /// <summary>
        /// Disabling the current system leaves current null here, while in Unity the next enabled
        /// EventSystem becomes current.
        /// </summary>
        void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }

    public class PointerEventData
    {
        public EventSystem eventSystem;

        public PointerEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public void SetText(string sourceText, float arg0)
        {
            text = Regex.Replace(sourceText, @"\{0(?::([^}]*))?\}", m =>
            {
                string format = m.Groups[1].Value;
                if (format.Length == 1 && char.IsDigit(format[0]))
                {
                    format = "F" + format;
                }
                return arg0.ToString(format.Length == 0 ? "0" : format, CultureInfo.InvariantCulture);
            });
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
