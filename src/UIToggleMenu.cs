/*
 * A menu driven by animator flags. ToggleState and Close set its open state and report it through
 * onToggle, so a group can hide or show the sibling menus.
 */
using UnityEngine;
using UnityEngine.Events;

public class UIToggleMenu : MonoBehaviour
{
    [SerializeField] Animator animator;
	bool open;
    public ToggleEvent onToggle = new ToggleEvent();

	public class ToggleEvent : UnityEvent<UIToggleMenu, bool>
    {
	}

    void Start()
    {
		SetState(false);
		SetVisible(true);
    }

    public void SetState(bool open)
	{
		this.open = open;
		animator.SetBool("Open", open);
    }

	public void SetVisible(bool visible)
	{
		animator.SetBool("Visible", visible);
	}

	public void ToggleState()
	{
		SetState(!open);
		onToggle.Invoke(this, open);
	}

	public void Close()
	{
		SetState(false);
		onToggle.Invoke(this, false);
	}
}
