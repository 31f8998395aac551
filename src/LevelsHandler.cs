/*
 * Keeps one LevelHandler<UpgradableFloat> per stat in the core def's allStats, in the same order,
 * and refreshes them all from the inventory; lookups scan by type and return the first match or
 * null.
 */
using System.Collections.Generic;
using OHM.UnityToolkit.Inventory;
using UnityEngine;

public class LevelsHandler
{
	public List<BaseLevelHandler> levelsHandlers;

	public LevelsHandler(CoreGameDef coreDef)
    {
		levelsHandlers = new List<BaseLevelHandler>();

		// allStats is filled in CoreGameDef.OnEnable, so this constructor needs that to have run.
		foreach(var s in coreDef.allStats)
        {
			levelsHandlers.Add(new LevelHandler<UpgradableFloat>(s.Type));
        }
    }

	public void RefreshAll(CoreGameDef coreDef, SavedDataInventory inventory)
    {
        foreach (var l in levelsHandlers)
        {
            l.Refresh(coreDef, inventory);
        }
    }

    public BaseLevelHandler GetLevel(SavedDataTUType type)
    {
        foreach (var l in levelsHandlers)
        {
            if (l.type == type)
            {
                return l;
            }
        }

        return null;
    }

    public LevelHandler<T> GetTypedLevel<T>(UpgradableLevels<T> levelsList) where T : UpgradableBase, new()
    {
        foreach (var l in levelsHandlers)
        {
            if (l.type == levelsList.Type)
            {
                // Null when no handler matches or when T is not UpgradableFloat.
                return l as LevelHandler<T>;
            }
        }

        return null;
    }

}
