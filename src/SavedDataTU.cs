/*
 * Concrete transaction unit, list and inventory types keyed by SavedDataTUType. The
 * category-and-id constructor builds the type inline, so callers can pass either form.
 */
using System;
using UnityEngine;
using OHM.UnityToolkit;
using OHM.UnityToolkit.Achievements;
using OHM.UnityToolkit.Inventory;

[Serializable]
public class SavedDataTU : TransactionUnit<SavedDataTUType>
{
    public SavedDataTU(SavedDataTUCategory cat, string id, int count) : base(new SavedDataTUType(cat, id), count)
    {
    }

    public SavedDataTU(SavedDataTUType type, int count) : base(type, count)
    {
    }
}

[Serializable]
public class SavedDataTUList : TransactionUnitList<SavedDataTU>
{
}


[Serializable]
public class SavedDataInventory : Inventory<SavedDataTUType>
{
}
