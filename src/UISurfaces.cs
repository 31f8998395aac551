/*
 * Builds one slot for every surface each level unlocks, in level order, and makes a click on a
 * slot open the city popup for that surface. All slots refresh together when the level, the cohort
 * or the found stickers change, since each of these affects locks and completion.
 */
using OHM.UnityToolkit;
using OHM.UnityToolkit.Pooling;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UISurfaces : MonoBehaviour
{
    [SerializeField] UISurfaceSlot slotPrefab;
    [SerializeField] RectTransform slotsCont;
    [SerializeField] UICityPopup cityPopup;

    List<UISurfaceSlot> slots = new List<UISurfaceSlot>();

    public void Init(AppController app)
    {
        foreach(LevelDef levelDef in app.coreGame.def.levels)
        {
            foreach (SurfaceDef surfaceDef in levelDef.newSurfaces)
            {
                AddSlot(app, surfaceDef);
            }
        }

        // Listeners are added on each Init, so Init is meant to run once; a second call would
        // duplicate the slots and the refreshes.
        app.onLevelChanged.AddListener(() => { RefreshAll(app); });
        app.onCohortChanged.AddListener(() => { RefreshAll(app); });
        app.onNewStickerFound.AddListener((s) =>
        {
            RefreshAll(app);
        });
    }

    /// <summary>
    /// Add a slot to the surfaces row
    /// </summary>
    /// <param name="app">Main controller</param>
    /// <param name="def">Surface to display</param>
    private void AddSlot(AppController app, SurfaceDef def)
    {
        UISurfaceSlot slot = PoolsManager.InstantiatePrefab(slotPrefab, slotsCont);
        slot.gameObject.SetActive(true);
        // The lambda captures this slot's def, so each click opens its own surface.
        slot.Setup(def, () => { cityPopup.OpenCity(def); });
        slot.Refresh(app);

        slots.Add(slot);
    }

    /// <summary>
    /// Refresh all surfaces displayed in the row
    /// </summary>
    /// <param name="app">Main controller</param>
    public void RefreshAll(AppController app)
    {
        foreach (UISurfaceSlot slot in slots)
        {
            slot.Refresh(app);
        }
    }
}
