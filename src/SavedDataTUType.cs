/*
 * Inventory keys made of a category plus an optional string id, with one shared static instance
 * per category for currency, progress and upgrade levels.
 */
using System;
using UnityEngine;
using OHM.UnityToolkit;
using OHM.UnityToolkit.Achievements;
using OHM.UnityToolkit.Inventory;

[Serializable]
public class SavedDataTUType : TUTypeStrId<SavedDataTUCategory>
{
    public SavedDataTUType(SavedDataTUCategory category, string id = "") : base(category, id)
    {
    }

    /// <summary>
    /// Returns the base class's type field as text, leaving out the id.
    /// </summary>
    public override string ToString()
    {
        return type.ToString();
    }

    /// <summary>
    /// Each instance uses the empty default id. Code passes these as inventory keys: CURRENCY for
    /// the balance, PLAYER_LEVEL and CURRENT_SECTION_IDX for progress, and the *_LEVEL entries for
    /// stats that Upgrade increments by one.
    /// </summary>
    public static SavedDataTUType CURRENCY = new SavedDataTUType(SavedDataTUCategory.CURRENCY);
    public static SavedDataTUType BEST_SCORE_DEFAULT = new SavedDataTUType(SavedDataTUCategory.BEST_SCORE_DEFAULT);
    public static SavedDataTUType NO_AD = new SavedDataTUType(SavedDataTUCategory.NO_AD);
    public static SavedDataTUType PLAYER_LEVEL = new SavedDataTUType(SavedDataTUCategory.PLAYER_LEVEL);
    public static SavedDataTUType CURRENT_SECTION_IDX = new SavedDataTUType(SavedDataTUCategory.CURRENT_SECTION_IDX);
    public static SavedDataTUType HAND_CLEAN_SIZE_LEVEL = new SavedDataTUType(SavedDataTUCategory.HAND_CLEAN_SIZE_LEVEL);
    public static SavedDataTUType AUTO_CLEAN_SIZE_LEVEL = new SavedDataTUType(SavedDataTUCategory.AUTO_CLEAN_SIZE_LEVEL);
    public static SavedDataTUType AUTO_CLEAN_SPEED_LEVEL = new SavedDataTUType(SavedDataTUCategory.AUTO_CLEAN_SPEED_LEVEL);
    public static SavedDataTUType AUTO_CLEAN_COUNT_LEVEL = new SavedDataTUType(SavedDataTUCategory.AUTO_CLEAN_COUNT_LEVEL);
    public static SavedDataTUType IDLE_LEVEL = new SavedDataTUType(SavedDataTUCategory.IDLE_LEVEL);
    public static SavedDataTUType SECTION_REWARDS_LEVEL = new SavedDataTUType(SavedDataTUCategory.SECTION_REWARDS_LEVEL);
}
