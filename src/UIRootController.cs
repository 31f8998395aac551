/*
 * Hands the AppController to every child menu, inactive ones included, in Awake, so all menus are
 * set up before Start shows the core game and before the IAP popup can open.
 */
using UnityEngine;

public class UIRootController : MonoBehaviour
{
	[SerializeField] AppController appController;
	public UICoreGame coreGame;
	public UIIAPPopup iapPopup;

	private void Awake()
	{
		InitSubMenus();
	}

	private void Start()
	{
		appController.onIapStarted.AddListener(onIapStarted);
		if (coreGame != null)
		{
			coreGame.Show();
		}
	}

    void onIapStarted()
    {
        iapPopup.Show();
    }

    void InitSubMenus()
	{
		UIMenu[] childMenus = GetComponentsInChildren<UIMenu>(true);
		foreach (UIMenu child in childMenus)
		{
			child.Setup(appController);
		}
	}
}
