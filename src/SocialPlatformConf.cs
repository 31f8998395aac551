/*
 * A Unity asset holding a list of leaderboard entries, each pairing an enum value with a platform
 * string identifier.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "social_conf", menuName = "TORVEVIK/Social/New SocialPlatformConf")]
public class SocialPlatformConf : ScriptableObject
{
    public List<LeaderboardConf> leaderboards;

}

public enum LeaderboardAppId
{
    DEFAULT
}

[System.Serializable]
public class LeaderboardConf
{
    public LeaderboardAppId appId;
    public string plateformId;
}
