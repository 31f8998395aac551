// Replacement for the studio toolkit's UI helpers: menus shown and hidden through their animator,
// a text wrapper, a counter that counts to its target and the alignment of a rect on a world object.
using UnityEngine;
using UnityEngine.UI;

namespace OHM.UnityToolkit.UI
{
    public class UIMenuBase : MonoBehaviour
    {
        [SerializeField] protected Animator animator;

        public virtual void Show()
        {
            gameObject.SetActive(true);
            if (animator != null)
            {
                animator.SetTrigger("Show");
            }
        }

        /// <summary>With an animator, the "Hide" clip's events finish the job; without one the menu goes at once.</summary>
        public virtual void Hide()
        {
            if (animator != null)
            {
                animator.SetTrigger("Hide");
            }
            else
            {
                DisableNow();
            }
        }

        public void DisableNow()
        {
            gameObject.SetActive(false);
        }
    }

    public class TextWrapper : MonoBehaviour
    {
        public string text
        {
            get { return GetComponent<Text>().text; }
            set { GetComponent<Text>().text = value; }
        }
    }

    public class UIIncrementableCounter : MonoBehaviour
    {
        const float Duration = 0.5f;

        int shown;
        int from;
        int target;
        float startTime = -1f;

        public void Init(int value)
        {
            shown = from = target = value;
            startTime = -1f;
            Display();
        }

        public void SetTargetValue(int value)
        {
            from = shown;
            target = value;
            startTime = Time.time;
        }

        void Update()
        {
            if (startTime >= 0f)
            {
                float t = (Time.time - startTime) / Duration;
                shown = t >= 1f ? target : from + (int)((target - from) * t);
                if (t >= 1f)
                {
                    startTime = -1f;
                }
                Display();
            }
        }

        void Display()
        {
            GetComponent<Text>().text = shown.ToString();
        }
    }

    public static class UIUtils
    {
        public static void AlignToWorldObject(Transform world, RectTransform rect)
        {
            rect.anchoredPosition = Camera.main.WorldToScreenPoint(world.position);
        }
    }
}
