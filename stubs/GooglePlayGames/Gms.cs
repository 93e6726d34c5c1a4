// Stand-in for the Google Play services Java bindings (Com.Google.Android.Gms.*) that the plugin fragments
// in src name: the API client, a pending result, a status, the player-stats result. There is no Play
// services runtime here; none of them is connected to anything.

namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>The outcome of a Play services call.</summary>
    public class Status
    {
    }

    public class GoogleApiClient
    {
    }

    /// <summary>A result that a Play services call will deliver later.</summary>
    public class PendingResult<R>
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface PlayerStats
    {
    }

    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
