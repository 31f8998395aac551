/*
 * Base for menus that receive the AppController through Setup, which then calls the OnSetup hook.
 */
using OHM.UnityToolkit.UI;
using UnityEngine;

public class UIMenu : UIMenuBase
{
    protected AppController appController;

    public void Setup(AppController controller)
    {
        appController = controller;

        OnSetup();
    }

    public virtual void OnSetup()
    {
    }
}
