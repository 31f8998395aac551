// Stand-in for Unity's UnityEngine.Events, UnityEngine.UI, UnityEngine.EventSystems and the
// UnityEngine.Purchasing enums: events with runtime listeners and the UI components the game
// uses, holding their state (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
    }

    /// <summary>
    /// Listeners can only be added here. Unity's events also have RemoveListener and
    /// RemoveAllListeners and keep the persistent calls set in the Inspector, none of which this
    /// stub has.
    /// </summary>
    public abstract class UnityEventBase<TAction> : UnityEventBase where TAction : Delegate
    {
        readonly List<TAction> listeners = new List<TAction>();

        public void AddListener(TAction call) { listeners.Add(call); }

        protected TAction[] Calls() { return listeners.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke()
        {
            foreach (var call in Calls())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (var call in Calls())
            {
                call(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var call in Calls())
            {
                call(arg0, arg1);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        [SerializeField] float fill = 1f;

        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Button : MonoBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : MonoBehaviour
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>A change fires onValueChanged.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class InputField : MonoBehaviour
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public string text = "";

        public SubmitEvent onEndEdit = new SubmitEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    /// <summary>
    /// The body is empty in this stub. Unity's EventTrigger holds a list of entries that map event
    /// types to callbacks.
    /// </summary>
    public class EventTrigger : MonoBehaviour
    {
    }
}

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }
}
