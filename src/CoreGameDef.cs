/*
 * Holds the game's tunable data as a ScriptableObject: sticker count and rarity pools, per-stat
 * upgrade tables, player levels and rewards. Each table is finite, and GetLevel extends any of
 * them past its end by passing the last entry and the overflow to a generator, so stats, costs,
 * section counts and rewards grow linearly. OnEnable collects the six stat tables into allStats,
 * which GetLevelsDef searches by type and LevelsHandler uses to build its handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OHM.UnityToolkit;
using OHM.UnityToolkit.Inventory;
using UnityEngine;

public enum Rarity
{
    [Tooltip("Nothing")]
    NOTHING,
    COMMON,
    RARE,
    EPIC,
    LEGENDARY
}

[Serializable]
public class StickersCountElem : RandomPoolElement<int> { }

[Serializable]
public class LevelDef
{
    public int sectionCount;
    public List<SurfaceDef> newSurfaces;
}

[Serializable]
public class SectionDefElem : RandomPoolElement<SurfaceDef> { }

[Serializable]
public class DebugSurfaceDef
{
    public SurfaceDef surface;
    public int stickersCount;
}

[Serializable]
public class SkinDef
{
    public GameObject visualPrefab;
    public GameObject fxPrefab;
}

[Serializable]
public class RarityElem : RandomPoolElement<Rarity> { }

[CreateAssetMenu(fileName = "CoreDef", menuName = "WallClean/New Core Game Def")]
public class CoreGameDef : ScriptableObject
{
    public List<StickersCountElem> stickersCount;
    /// <summary>
    /// Fraction of a surface that must be cleaned for it to count as done; passed to every
    /// CleanableSurface.Setup.
    /// </summary>
    public float fullCleanPercent = 0.995f;


    [Header("Hand")]
    public UpgradableSimpleFloat handCleanSizeLevels;

    [Header("Auto clean")]
    public UpgradableSimpleFloat autoCleanSizeLevels;
    public UpgradableSimpleFloat autoCleanSpeedLevels;
    public UpgradableSimpleFloat autoCleanCountLevels;

    [Header("Rewards")]
    public UpgradableSimpleFloat sectionRewardsLevels;
    public UpgradableSimpleFloat idleLevels;
    public double minIdleDurationSeconds;
    public double maxIdleDurationSeconds;

    [Header("Player Levels")]
    public List<LevelDef> levels;
    /// <summary>
    /// Sections added per level beyond the last configured level.
    /// </summary>
    public int postLevelSectionInc;
    public List<SavedDataTU> rewardLevels;
    public int postRewardInc;

    [Header("Rarity")]
    public List<RarityElem> rarity;

    [Header("Ad upgrades")]
    public List<SavedDataTUType> possibleFreeUpgrades;
    [Tooltip("Minimum delay with no upgrade to give a free upgrade")]
    public float freeUpgradeMinDelay;
    public float freeUpgradeMinLevel;

    [Header("DEBUG")]
    public List<DebugSurfaceDef> debugSurfaces;
    public bool useDebug;

    /// <summary>
    /// Not serialized and rebuilt in OnEnable; its order sets the order of LevelsHandler's
    /// handlers.
    /// </summary>
    [NonSerialized] [HideInInspector] public List<UpgradableLevelsBase> allStats;

    public void OnEnable()
    {
        // Fill the all stats list
        allStats = new List<UpgradableLevelsBase>() {
            handCleanSizeLevels,
            autoCleanSizeLevels, autoCleanSpeedLevels, autoCleanCountLevels,
            sectionRewardsLevels, idleLevels
        };
    }

    public static T GetLevel<T>(List<T> list, int level, Func<T, int, T> postLevelGenerator)
    {
        // Past the end, the list must hold at least one entry, since an empty list reaches
        // list[-1], which throws.
        if (level < list.Count) return list[level];

        var endIdx = list.Count-1;
        var last = list[endIdx];
        // With 3 entries and level 5, endIdx is 2 and delta is 3.
        var delta = level - endIdx;

        return postLevelGenerator(last, delta);
    }

    public UpgradableBase GetPostStatLevel<LevelType>(UpgradableLevels<LevelType> levels, int level) where LevelType : UpgradableBase
    {
        return GetLevel<LevelType>(levels.levels, level, levels.GetPostLevel);
    }

    public int GetPostCostLevel<LevelType>(UpgradableLevels<LevelType> levels, int level) where LevelType : UpgradableBase
    {
        return GetLevel<int>(levels.costs, level, levels.GetPostLevelCost);
    }

    public UpgradableLevelsBase GetLevelsDef(SavedDataTUType type)
    {
        foreach (var s in this.allStats)
        {
            if (s.Type == type)
            {
                return s;
            }
        }

        return null;
    }

    public UpgradableBase GetLevel(SavedDataTUType type, int level)
    {
        var typeLevels = this.GetLevelsDef(type);

        if (typeLevels != null)
        {
            // The as-cast is null for a table that is not an UpgradableSimpleFloat; every allStats
            // entry is one.
            return GetPostStatLevel(typeLevels as UpgradableSimpleFloat, level);
        }

        return null;
    }

    public SavedDataTU GetLevelCost(SavedDataTUType type, int level)
    {
        // Costs are always in currency; a type with no table costs 0.
        var cost = new SavedDataTU(SavedDataTUType.CURRENCY, 0);
        var def = this.GetLevelsDef(type);

        if (def != null)
        {
            cost.count = GetPostCostLevel(def as UpgradableSimpleFloat, level);
        }

        return cost;
    }

    public LevelDef GetPostGlobalLevel(LevelDef lastLevel, int deltaLevel)
    {
        var newLevel = new LevelDef()
        {
            sectionCount = lastLevel.sectionCount + deltaLevel * postLevelSectionInc,
        };

        return newLevel;
    }

    public LevelDef GetGlobalLevel(int level)
    {
        return GetLevel(levels, level, GetPostGlobalLevel);
    }

    public SavedDataTU GetLevelReward(int level)
    {
        return GetLevel<SavedDataTU>(rewardLevels, level, GetPostRewardLevel);
    }

    public SavedDataTU GetPostRewardLevel(SavedDataTU lastLevel, int deltaLevel)
    {
        var newLevel = new SavedDataTU(lastLevel.type, lastLevel.count + deltaLevel*postRewardInc);
        return newLevel;
    }

    public List<SurfaceDef> GetAllSurfacesUpToLevel(int level)
    {
        var all = new List<SurfaceDef>();
        // Inclusive of level itself; levels with null newSurfaces add nothing.
        for(int i = 0; i <= level; i++)
        {
            var lvl = GetGlobalLevel(i);

            if (lvl.newSurfaces != null)
            {
                all.AddRange(lvl.newSurfaces);
            }
        }

        return all;
    }

    public List<SurfaceDef> GetNewSurfaces(int levelBefore, int levelAfter)
    {
        var allBefore = GetAllSurfacesUpToLevel(levelBefore);
        var all = GetAllSurfacesUpToLevel(levelAfter);

        // Except yields the distinct surfaces unlocked by the later level that were not already in
        // the earlier list.
        return all.Except(allBefore).ToList();
    }

    public int GetRarityWeight(Rarity r)
    {
        var elem = rarity.Find(e => e.element == r);

        if (elem != null)
        {
            return elem.weight;
        }

        // A rarity missing from the table weighs 0.
        return 0;
    }
}
