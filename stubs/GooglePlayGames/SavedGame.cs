// Stand-in for the Google Play Games plugin's saved-game API (GooglePlayGames.BasicApi.SavedGame): the client
// interface, the metadata and its update builder, the request statuses. The client PlayGamesPlatform hands
// out answers every request with AuthenticationError (the player is not signed in).
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime,
        UseOriginal,
        UseUnmerged
    }

    /// <summary>
    /// Only TotalTimePlayed is declared here, whereas the plugin's metadata also exposes members
    /// such as IsOpen, Filename, Description and LastModifiedTimestamp.
    /// </summary>
    public interface ISavedGameMetadata
    {
        TimeSpan TotalTimePlayed { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void Delete(ISavedGameMetadata metadata);
    }

    /// <summary>
    /// The values are stored but cannot be read back here, whereas the plugin exposes them as
    /// IsDescriptionUpdated, UpdatedDescription and the like.
    /// </summary>
    public struct SavedGameMetadataUpdate
    {
        readonly string m_Description;
        readonly byte[] m_CoverImage;
        readonly TimeSpan? m_PlayedTime;

        SavedGameMetadataUpdate(Builder builder)
        {
            m_Description = builder.m_Description;
            m_CoverImage = builder.m_CoverImage;
            m_PlayedTime = builder.m_PlayedTime;
        }

        public struct Builder
        {
            internal string m_Description;
            internal byte[] m_CoverImage;
            internal TimeSpan? m_PlayedTime;

            public Builder WithUpdatedDescription(string description)
            {
                m_Description = description;
                return this;
            }

            public Builder WithUpdatedPngCoverImage(byte[] newPngCoverImage)
            {
                m_CoverImage = newPngCoverImage;
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                m_PlayedTime = newPlayedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate(this);
            }
        }
    }
}
