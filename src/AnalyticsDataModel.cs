/*
 * Two plain data holders with public fields and no behaviour: one keeps a player's session
 * snapshot of balances, progress, notification choices and last level, the other a serializable
 * pair of network and campaign strings.
 */
using System.Collections.Generic;

public class AnalyticsUserData
{
    public string playerId;
    public int hardCoins_balance;
    public int softCoins_balance;
    public Dictionary<string, int> powerUps_balance;
    public int maxLevel;
    public int maxLevelTier;
    public int overallTierTally;
    public int consecutiveFailCount;
    public bool facebookConnected;
    public string planetName;
    public bool notificationsNotPrompted;
    public bool notificationsRejected;
    public bool notificationsAccepted;
    public int lastLevel;
}

/// <summary>
/// Just for Kochava
/// </summary>
[System.Serializable]
public class KochavaAttributionData
{
    public string network;
    public string campaign;
}
