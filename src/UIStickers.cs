/*
 * Builds the sticker row once from the level definitions. It keeps each slot current by refreshing
 * all of them whenever a sticker is found, the level changes or the cohort changes.
 */
using OHM.UnityToolkit;
using OHM.UnityToolkit.Pooling;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UIStickers : MonoBehaviour
{
	[SerializeField] UIStickerSlot slotPrefab;
	[SerializeField] RectTransform slotsCont;

	List<UIStickerSlot> slots = new List<UIStickerSlot>();

    public void Init(AppController app)
	{
        foreach(LevelDef def in app.coreGame.def.levels)
        {
            // Only the first new surface of each level contributes stickers; levels without new
            // surfaces add nothing.
            if(def.newSurfaces.Count>0)
            {
                foreach(StickerDefScript sticker in def.newSurfaces[0].stickers)
                {
                    AddSlot(app, sticker);
                }
            }
        }

        // Each Init adds slots and listeners, so calling it again would duplicate both.
        app.onNewStickerFound.AddListener((s) => { RefreshAll(app); });
		app.onLevelChanged.AddListener(() => { RefreshAll(app); });
		app.onCohortChanged.AddListener(() => { RefreshAll(app); });
	}
	
	private void AddSlot(AppController app, StickerDefScript def)
	{
		UIStickerSlot slot = PoolsManager.InstantiatePrefab(slotPrefab, slotsCont);
		slot.gameObject.SetActive(true);
		slot.Setup(def);
		slot.Refresh(app);

		slots.Add(slot);
	}

	public void RefreshAll(AppController app)
	{

		foreach(UIStickerSlot slot in slots)
		{
			slot.Refresh(app);
		}
    }
}
