/*
 * Keeps sibling toggle menus exclusive: opening one hides the rest, closing any one shows them all
 * again, and HideAll closes each through the same event.
 */
using UnityEngine;

public class UIToggleGroup : MonoBehaviour
{
	UIToggleMenu[] subMenus;

	void Awake()
    {
		subMenus = GetComponentsInChildren<UIToggleMenu>();
		foreach(UIToggleMenu child in subMenus)
		{
			child.SetVisible(true);
			child.onToggle.AddListener(OnToggleMenu);
		}
	}

	void OnToggleMenu(UIToggleMenu menu, bool open)
	{
		foreach(UIToggleMenu child in subMenus)
		{
			child.SetVisible(!open || child == menu);
		}
	}

	public void HideAll()
	{
		foreach (UIToggleMenu child in subMenus)
		{
			child.Close();
		}
	}
}
