// Stand-in for the Google Play Games plugin's platform (GooglePlayGames.PlayGamesPlatform) and its client
// configuration (GooglePlayGames.BasicApi). There is no Play Games service here: the player is not signed in
// (Authenticate answers false on the next frame) and saved games are unavailable (SavedGame answers every
// request with AuthenticationError).
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Services;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform s_Instance;

        readonly PlayGamesClientConfiguration m_Configuration;
        readonly PlayGamesLocalUser m_LocalUser;
        readonly ISavedGameClient m_SavedGameClient = new NotSignedInSavedGameClient();

        PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            m_Configuration = configuration;
            m_LocalUser = new PlayGamesLocalUser();
        }

        /// <summary>
        /// Only the Authenticate log line below reads this flag, whereas the plugin's setting turns
        /// on its own debug logging.
        /// </summary>
        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_Instance == null) InitializeInstance(new PlayGamesClientConfiguration());
                return s_Instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            s_Instance = new PlayGamesPlatform(configuration);
        }

        /// <summary>Makes Play Games the platform behind UnityEngine.Social.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return m_LocalUser; } }

        public ISavedGameClient SavedGame { get { return m_SavedGameClient; } }

        sealed class PlayGamesLocalUser : ILocalUser
        {
            public void Authenticate(Action<bool> callback)
            {
                if (DebugLogEnabled) UnityEngine.Debug.Log("[Play Games] Authenticate: no Play Games service, the player is not signed in");
                ServiceCallbacks.NextFrame(() => callback?.Invoke(false));
            }
        }

        sealed class NotSignedInSavedGameClient : ISavedGameClient
        {
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                ServiceCallbacks.NextFrame(() => callback?.Invoke(SavedGameRequestStatus.AuthenticationError, null));
            }

            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
            {
                ServiceCallbacks.NextFrame(() => completedCallback?.Invoke(SavedGameRequestStatus.AuthenticationError, null));
            }

            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                ServiceCallbacks.NextFrame(() => callback?.Invoke(SavedGameRequestStatus.AuthenticationError, null));
            }

            public void Delete(ISavedGameMetadata metadata)
            {
                // nothing is stored in any cloud, so there is nothing to delete
            }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }

    public enum CommonStatusCodes
    {
        Success = 0,
        SignInRequired = 4,
        NetworkError = 7,
        InternalError = 8
    }

    /// <summary>The player's statistics (none are known: the player is not signed in).</summary>
    public class PlayerStats
    {
    }

    /// <summary>
    /// Only the saved-games switch is modelled here, whereas the plugin's configuration builder
    /// also takes other options, such as requesting the player's email or a server auth code.
    /// </summary>
    public struct PlayGamesClientConfiguration
    {
        readonly bool m_EnableSavedGames;

        PlayGamesClientConfiguration(Builder builder)
        {
            m_EnableSavedGames = builder.HasEnableSaveGames;
        }

        public bool EnableSavedGames { get { return m_EnableSavedGames; } }

        public class Builder
        {
            internal bool HasEnableSaveGames;

            public Builder EnableSavedGames()
            {
                HasEnableSaveGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(this);
            }
        }
    }
}
