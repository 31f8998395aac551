/*
 * Keeps the vibration preference in saved data and mirrors it into VibrationManager, both whenever
 * the setting changes and once when the instance awakes, so the stored choice applies from
 * startup.
 */
using UnityEngine;
using OHM.UnityToolkit;
using OHM.UnityToolkit.Vibration;

public class AppSettings : UniqueInstance<AppSettings>
{
    [SerializeField] public SavedDataController savedDataController;

    public bool VibrationsEnabled
    {
        get { return savedDataController.SavedData.vibrationEnabled; }
        set
        {
            VibrationManager.Enabled = value;
            
            savedDataController.SavedData.vibrationEnabled = value;
            savedDataController.SaveData();
        }
    }

    protected override void AwakeInstance()
    {
        VibrationManager.Enabled = VibrationsEnabled;
    }
}
