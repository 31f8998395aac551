/*
 * Upgrade tables: each stat has a type, a level list and a cost list. Past the end of the lists,
 * costs grow by postCostInc per level and float values by postDelta.
 */
using System;
using System.Collections.Generic;
using OHM.UnityToolkit.Inventory;

[Serializable]
public class UpgradableFloat : UpgradableBase
{
    public float value;
}

public class UpgradableLevelsBase
{
    public SavedDataTUType Type;
    public List<int> costs;
    public int postCostInc;
    public int maxLevel = -1;

    public int GetPostLevelCost(int lastLevel, int delta)
    {
        return lastLevel + delta * postCostInc;
    }
}

[Serializable]
public class UpgradableLevels<T> : UpgradableLevelsBase where T : UpgradableBase
{
    public List<T> levels;

    public virtual T GetPostLevel(T lastLevel, int delta)
    {
        // The base version repeats the last level unchanged beyond the list.
        return lastLevel;
    }
}

[Serializable]
public class UpgradableSimpleFloat : UpgradableLevels<UpgradableFloat>
{
    public float postDelta;

    public override UpgradableFloat GetPostLevel(UpgradableFloat lastLevel, int delta)
    {
        return new UpgradableFloat() { value = lastLevel.value + delta * postDelta };
    }
}
