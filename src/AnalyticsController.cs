/*
 * Subscribes during Start to the app controller's level-change and stat-upgrade events and to the
 * core game's section and sticker cleaning events, so each handler here runs after that action.
 * The upgrade handler looks up the upgraded stat's current level in the shared levels handler.
 */
using UnityEngine;
using OHM.UnityToolkit;

public class AnalyticsController : MonoBehaviour
{
    [SerializeField] private AppController app;


    void Start()
    {
        app.onLevelChanged.AddListener(OnLevelChanged);
        app.onUpgradeStat.AddListener(onUpgradeStat);

        app.coreGame.onSectionCleaned.AddListener(OnWallCleaned);
        app.coreGame.onStickerCleaned.AddListener(OnStickerCleaned);
    }

    private void OnStickerCleaned(Sticker sticker)
    {
        
    }

    private void OnWallCleaned()
    {
        
    }

    void onUpgradeStat(SavedDataTUType type)
    {
        var level = app.CurrentLevelsHandler.GetLevel(type);
    
    }

    void OnLevelChanged()
    {
    }

}
