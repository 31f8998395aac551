/*
 * Picks a platform config at startup (iOS or Android), then silently authenticates against Unity's
 * Social.Active platform. A login attempt raises OnAuthChanged, and a successful one loads
 * achievements, whose arrival sets a flag and raises OnAchievementsLoaded. Achievement reports are
 * ignored until that flag is set. Leaderboard calls look up a LeaderboardConf by app-level id in
 * the current platform config and do nothing when none is found. On any other platform the config
 * stays null, so every leaderboard lookup returns null.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;

public class SocialController : MonoBehaviour
{

    [SerializeField]
    private SocialPlatformConf androidConf;
    [SerializeField]
    private SocialPlatformConf iosConf;

    private SocialPlatformConf currentPlatformConf;
    /// <summary>
    /// Set only by LoadAchievementsCallback and reset in Init; ReportAchievement drops reports
    /// while it is false.
    /// </summary>
    private bool achievementsLoaded = false;

    public UnityEvent OnAuthChanged = new UnityEvent();
    public UnityEvent OnAchievementsLoaded = new UnityEvent();

    public bool IsAuthenticated { get { return Social.Active != null && Social.Active.localUser.authenticated; } }

    void Start()
    {
        Init();
    }

    void Init()
    {
        achievementsLoaded = false;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            currentPlatformConf = iosConf;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            currentPlatformConf = androidConf;
            InitPlayGames();
        }

        Authenticate((success) =>
        {
            // silent auth
        });
    }

    public void Authenticate(System.Action<bool> callback)
    {
        // With no active social platform the callback still runs, synchronously with false, so
        // callers always get an answer.
        if (Social.Active != null)
        {
            Social.Active.Authenticate(Social.localUser, (success) =>
            {
                AuthenticateCallback(success);
                callback(success);
            });
        }
        else
        {
            callback(false);
        }
    }

    /// <summary>
    /// OnAuthChanged is raised on failure too, so listeners should read IsAuthenticated rather than
    /// assume a login happened.
    /// </summary>
    void AuthenticateCallback(bool success)
    {
        Debug.Log("Social auth result " + success);
        OnAuthChanged.Invoke();
        if (success)
        {
            Social.Active.LoadAchievements(LoadAchievementsCallback);
        }
    }

    public void Logout()
    {
    }

    void LoadAchievementsCallback(IAchievement[] achievements)
    {
        achievementsLoaded = true;
        OnAchievementsLoaded.Invoke();
    }

    #region leaderboards

    LeaderboardConf GetLeaderboardConf(LeaderboardAppId id)
    {
        if (currentPlatformConf == null)
        {
            return null;
        }
        // Find returns the first entry whose appId matches, so later duplicates for the same id
        // are ignored.
        var res = currentPlatformConf.leaderboards.Find(lc => lc.appId == id);
        if (res == null)
        {
            Debug.LogWarning("No leaderboard defined for id " + id + " in platform " + currentPlatformConf.name);
            return null;
        }
        return res;
    }

    public void ShowLeaderboard(LeaderboardAppId leaderboardId)
    {
        var conf = GetLeaderboardConf(leaderboardId);

        if (conf == null || Social.Active == null)
        {
            Debug.LogWarning("ShowLeaderboard no conf, or no active social platform");
            return;
        }

        Social.Active.ShowLeaderboardUI();
    }

    public void ShowAllLeaderboards()
    {
        Social.Active.ShowLeaderboardUI();
    }

    public void ReportScoreToLeaderboard(int score, LeaderboardAppId leaderboardId)
    {
        var conf = GetLeaderboardConf(leaderboardId);
        if (conf == null || Social.Active == null)
        {
            return;
        }

        Social.Active.ReportScore(score, conf.plateformId, (res) =>
        {
        });
    }

    #endregion

    #region achievements

    public void ShowAchievements()
    {
        Social.Active.ShowAchievementsUI();
    }

    public void ReportAchievement(string achId, double progress)
    {

        if (Social.Active == null)
        {
            return;
        }

        // Reports made before achievements finish loading are discarded, not queued.
        if (!achievementsLoaded)
        {
            return;
        }

        Social.Active.ReportProgress(achId, progress, (res) =>
        {
            if (!res)
            {
                Debug.LogWarningFormat("Failed to report achievement ({0}) progress ({1})", achId, progress);
            }
        });
    }

    #endregion

    void InitPlayGames()
    {
    }
}
