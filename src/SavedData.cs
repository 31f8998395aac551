/*
 * Serializable save state: inventory counts for currency, levels and section index, found sticker
 * IDs, the idle timestamp and two settings. lastIdleGetTime starts at -1, meaning idle tracking
 * hasn't started, and both toggles default to on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OHM.UnityToolkit;
using OHM.UnityToolkit.Achievements;
using OHM.UnityToolkit.Inventory;

[Serializable]
public class SavedData
{
    [SerializeField] public string currentSkin;
    [SerializeField] public AchievementsData achievements;
    [SerializeField] public SavedDataInventory inventory = new SavedDataInventory();
    
    [SerializeField] public long lastIdleGetTime = -1;

    [SerializeField] public List<string> foundStickers = new List<string>();

    [SerializeField] public bool autoCleanersEnabled = true;
    [SerializeField] public bool vibrationEnabled = true;
}
