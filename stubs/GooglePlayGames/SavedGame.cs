// Stand-in for Google Play Games cloud save: slots kept as files under PlayerPrefs.Folder/savedgames, callbacks synchronous.
using System;
using System.IO;
using System.Text.Json;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public ISavedGameClient SavedGame { get; } = new LocalSavedGameClient();
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success }
    public enum ConflictResolutionStrategy { UseLongestPlaytime }

    public interface ISavedGameMetadata { TimeSpan TotalTimePlayed { get; } }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy strategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback);
    }

    public struct SavedGameMetadataUpdate
    {
        internal TimeSpan? playedTime;
        internal string description;

        public class Builder
        {
            SavedGameMetadataUpdate update;
            public Builder WithUpdatedPlayedTime(TimeSpan time) { update.playedTime = time; return this; }
            public Builder WithUpdatedDescription(string text) { update.description = text; return this; }
            public SavedGameMetadataUpdate Build() => update;
        }
    }

    class LocalSavedGame : ISavedGameMetadata
    {
        public string Filename { get; set; }
        public TimeSpan TotalTimePlayed { get; set; }
        public string Description { get; set; }
    }

    // A slot is <name>.json (metadata) and <name>.bytes (data).
    class LocalSavedGameClient : ISavedGameClient
    {
        static string SlotPath(string name, string ext) => Path.Combine(PlayerPrefs.Folder, "savedgames", name + ext);

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy strategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            string path = SlotPath(filename, ".json");
            // The source and strategy arguments are ignored here, and the status is always
            // Success. The Play Games plugin fetches from its cache or the network, resolves slot
            // conflicts by the strategy, and can report failure statuses.
            callback(SavedGameRequestStatus.Success, File.Exists(path)
                ? JsonSerializer.Deserialize<LocalSavedGame>(File.ReadAllText(path)) : new LocalSavedGame { Filename = filename });
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            var old = (LocalSavedGame)metadata;
            var game = new LocalSavedGame { Filename = old.Filename, TotalTimePlayed = update.playedTime ?? old.TotalTimePlayed,
                Description = update.description ?? old.Description };
            Directory.CreateDirectory(Path.Combine(PlayerPrefs.Folder, "savedgames"));
            File.WriteAllBytes(SlotPath(game.Filename, ".bytes"), data);
            File.WriteAllText(SlotPath(game.Filename, ".json"), JsonSerializer.Serialize(game));
            callback(SavedGameRequestStatus.Success, game);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback)
        {
            string path = SlotPath(((LocalSavedGame)metadata).Filename, ".bytes");
            callback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
        }
    }
}
