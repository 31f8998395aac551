/*
 * Debug panel that builds one toggle per surface to force which surface the game uses and one
 * button per running A/B test cohort to override the player cohort. It also offers switches that
 * show or hide parts of the HUD. Choosing a surface sets coreGame.forcedSurface and then calls
 * app.Quit, while the default toggle clears the override the same way. A hex field recolours the
 * camera background. An info text shows the version and current cohort and is refreshed on start,
 * on cohort change and after each cohort button.
 */
using OHM.UnityToolkit;
using OHM.UnityToolkit.Localization;
using Voodoo.Sauce.Internal;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using OHM.UnityToolkit.UI;

public class UIDebug : MonoBehaviour
{
    [SerializeField]
    private AppController app;

    [SerializeField]
    private GameObject uiObject;

    [SerializeField]
    private GameObject uiProgressionBar;

    [SerializeField]
    private GameObject uiTopButtons;

    [SerializeField]
    private GameObject uiUpgrades;

    [SerializeField]
    private GameObject uiPopping;

    [SerializeField]
    private GameObject fingerTrackingObject;

    [SerializeField]
    private UIDebugToggle debugToggle;



    [SerializeField]
    private Camera camera;
    [SerializeField]
    private Toggle surfaceToggleDefault;
    [SerializeField]
    private InputField bgHex;
    [SerializeField]
    private Image bgColorImg;
    private Color uniBgColor;

    [SerializeField]
    private TextWrapper infos;

    [SerializeField]
    private Transform abList;
    [SerializeField]
    private Button abCohortDefault;

    private void Awake()
    {
        bgHex.onEndEdit.AddListener(onEditBgColor);
        // The text gets a leading "#" so that it matches the format TryParseHtmlString reads back
        // in onEditBgColor.
        bgHex.text = "#" + ColorUtility.ToHtmlStringRGB(uniBgColor);
        bgColorImg.color = uniBgColor;

        // init surface overrid list
        foreach (var levelDef in app.coreGame.def.levels)
        {
            foreach(var surface in levelDef.newSurfaces)
            {
                // Each clone is parented next to the template, so all surface toggles sit in the
                // same list.
                var tog = Instantiate(surfaceToggleDefault, surfaceToggleDefault.transform.parent);
                // Clones start off, so only an explicit selection triggers the reload.
                tog.isOn = false;
                tog.onValueChanged.AddListener(on => {
                    // Only switching on acts; turning a toggle off does nothing.
                    if(on)
                    {
                        app.coreGame.forcedSurface = surface;
                        app.Quit();
                    }
                });

                tog.GetComponentInChildren<Text>().text = surface.title;
            }                
        }

        surfaceToggleDefault.onValueChanged.AddListener(on => {
            if(on)
            {
                app.coreGame.forcedSurface = null;
                app.Quit();
            }
        });

        InitAbTest();
    }

    void Start()
    {
        UpdateInfo();
    }

    void InitAbTest()
    {
        app.onCohortChanged.AddListener(UpdateInfo);

        // Cohort names come from RunningABTests of the settings asset loaded from Resources.
        var settings = Resources.Load<VoodooSettings>("VoodooSettings");

        foreach(var cohort in settings.RunningABTests)
        {
            var tog = Instantiate(abCohortDefault, abList);
            tog.onClick.AddListener(() => 
            {
                app.SetPlayerCohort(cohort);
                UpdateInfo();
            });
            tog.GetComponentInChildren<Text>().text = cohort;

        }


        // The template button itself acts as the no-cohort choice by passing null.
        abCohortDefault.onClick.AddListener(() => 
        {
            app.SetPlayerCohort(null);
            UpdateInfo();
        });
    }

    void UpdateInfo()
    {
        infos.text = "Version : " + VersionUtils.GetVersionData().GetFullDebugVersion() + "\n" +
            " A/B Cohort : " + VoodooSauce.GetPlayerCohort();
    }

    private void onEditBgColor(string hex)
    {
        // Input that does not parse is ignored, leaving the camera and the preview unchanged.
        if(ColorUtility.TryParseHtmlString(hex, out Color col))
        {
            camera.backgroundColor = col;
            bgColorImg.color = col;
        }
    }

    #region toggles

    public void ToggleUi(bool on)
    {
        uiObject.gameObject.SetActive(on);
    }

    public void ToggleUiProgression(bool on)
    {
        uiProgressionBar.gameObject.SetActive(on);
    }

    public void ToggleuiTopButtons(bool on)
    {
        uiTopButtons.gameObject.SetActive(on);
    }
    public void ToggleuiUpgrades(bool on)
    {
        uiUpgrades.gameObject.SetActive(on);
    }
    public void ToggleuiPopping(bool on)
    {
        uiPopping.gameObject.SetActive(on);
    }
    public void ToggleFingerTracking(bool on)
    {
        fingerTrackingObject.gameObject.SetActive(on);
    }

    public void ToggleToggleVisible(bool on)
    {
        // The flag has the opposite sense of the switch.
        debugToggle.forceUnlockHideToggle = !on;
    }

    public void ToggleShowBg(bool on)
    {
        if(!on)
        {
            // Sets or clears only the bit of the "BG" layer in the culling mask, leaving other
            // layers as they were.
            camera.cullingMask |= 1 << LayerMask.NameToLayer("BG");
        }
        else
        {
            camera.cullingMask &= ~(1 << LayerMask.NameToLayer("BG"));

        }
    }
    #endregion
}
