/*
 * An upgrade button for one saved upgrade type. Refresh reads the current level, cost and value
 * from the controller, updates the labels and animator, and reports whether upgrading is possible.
 * A click asks the controller to upgrade and plays the upgrade feedback on success. Pointer
 * presses are forwarded to onDown and onUp.
 */
using OHM.UnityToolkit;
using OHM.UnityToolkit.Localization;
using OHM.UnityToolkit.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIUpgradeButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] UIIncrementableCounter cost;
    [SerializeField] UIIncrementableCounter level;
    [SerializeField] TextWrapper value;
    [SerializeField] string format;
    [SerializeField] public SavedDataTUType type;

    [SerializeField] Button button;
	[SerializeField] Animator animator;
	[SerializeField] public EventTrigger eventTrigger;

	[SerializeField] public UnityEvent onDown;
	[SerializeField] public UnityEvent onUp;
	[SerializeField] public UnityEvent onUpgrade;


	private AppController app;
	
	void Start()
	{
		button.onClick.AddListener(OnClick);
    }

    /// <summary>
    /// app is only assigned in Refresh, so Refresh has to run before the first click.
    /// </summary>
    private void OnClick()
    {
        app.TryUpgrade(type, (upgraded) =>
        {
            if (upgraded)
            {
                if (animator != null)
                {
                    animator.SetTrigger("upgrade");
                }

				onUpgrade.Invoke();
			}
        });
    }

	public bool Refresh(LevelsHandler levels, AppController app)
	{
		this.app = app;

		BaseLevelHandler l = levels.GetLevel(type);

        bool isFree = app.IsUpgradeFree(l.type);
		bool canUpgrade = app.CanUpgrade(l,isFree);

        SavedDataTU currentCost = app.GetLevelCost(l);
		cost.Init(currentCost.count);
		// The level index is zero-based and shown one-based.
		level.Init(l.levelIdx+1);
		float currentValue = (l as LevelHandler<UpgradableFloat>).levelDef.value;

		// The localized format takes the level's float value as its first argument.
		value.text = string.Format(LocalizationManager.Instance.Localize(format), currentValue);

		if (animator != null)
		{
			// ready and free drive the button's look; the same canUpgrade is returned so callers
			// can react to it.
			animator.SetBool("ready", canUpgrade);
            animator.SetBool("free", isFree);
        }

        return canUpgrade;
    }

	public string GetDescription()
	{
		return value.text;
	}

	public void SetLocked(bool locked)
	{
		if (animator != null)
		{
			animator.SetBool("locked", locked);
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		onDown.Invoke();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		onUp.Invoke();
	}
}
