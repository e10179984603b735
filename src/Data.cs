/*
 * Reads the game's level data with System.Text.Json and lays per-player records over it. After
 * deserialization, Root links every theme, level and episode, gives each a PlayerPrefs key, and
 * replaces each default record with the stored one when that key exists. Each SaveContext writes
 * records back as JSON under the same keys. Keys come from array positions, so reordering themes,
 * levels or episodes in the file points them at other stored records.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;
using PriveLio.Diagnostics;

namespace Data
{
    /// <summary>
    /// Themes, episodes and levels as shipped in Resources/Data/Root.json, with the player's
    /// records laid over them from PlayerPrefs once the file is read.
    /// </summary>
    public class Root : IJsonOnDeserialized
    {
        public Theme[] themes;
        public GameData gameData = new GameData();

        /// <summary>
        /// Not read from the file. It is set to the first theme when the data is loaded.
        /// </summary>
        [JsonIgnore]
        public Theme currentTheme;

        /// <summary>
        /// Sums the grades of all levels; a level without a stored record counts 0. Grades 3, 2, 1
        /// and 3 give 9.
        /// </summary>
        public int TotalStarCount
        {
            get
            {
                int sum = 0;
                foreach (Theme theme in themes)
                    foreach (Level level in theme.levels)
                        sum += level.record.Grade;
                return sum;
            }
        }

        /// <summary>
        /// Returns the first episode whose level list holds this very level object, or null when
        /// none does.
        /// </summary>
        public Episode GetEpisode(Theme theme, Level level)
        {
            foreach (Episode episode in theme.episodes)
            {
                if (episode.levels.Contains(level))
                    return episode;
            }
            return null;
        }

        // Links the read file: indexes, episode level lists, the previous level of each level
        // across themes, and the stored records.
        void IJsonOnDeserialized.OnDeserialized()
        {
            int baseIndex = 0;
            // previous carries across theme boundaries, so a theme's first level follows the last
            // level of the theme before.
            Level previous = null;
            for (int t = 0; t < themes.Length; t++)
            {
                Theme theme = themes[t];
                theme.Index = t;
                theme.baseIndex = baseIndex;
                // For themes of 20 and 15 levels, the base indexes are 0 and 20.
                baseIndex += theme.levels.Length;
                theme.key = "Data.Theme" + t;
                // The first theme is open by default. A stored record, when present, replaces this
                // default entirely.
                theme.record.IsOpened |= t == 0;
                theme.record = RecordStore.Load(theme.key, theme.record);

                for (int i = 0; i < theme.levels.Length; i++)
                {
                    Level level = theme.levels[i];
                    level.Index = i;
                    level.theme = theme;
                    level.previous = previous;
                    level.key = theme.key + ".Level" + i;
                    level.record = RecordStore.Load(level.key, level.record);
                    previous = level;
                }

                int first = 0;
                for (int e = 0; e < theme.episodes.Length; e++)
                {
                    Episode episode = theme.episodes[e];
                    // Episodes take consecutive slices: counts 5, 5 and 10 give levels 0 to 4, 5
                    // to 9 and 10 to 19. A slice running past the end makes the ArraySegment
                    // constructor throw.
                    episode.levels = new List<Level>(new System.ArraySegment<Level>(theme.levels, first, episode.levelCount));
                    first += episode.levelCount;
                    episode.key = theme.key + ".Episode" + e;
                    episode.record.IsOpened |= t == 0 && e == 0;
                    episode.record = RecordStore.Load(episode.key, episode.record);
                }
                // Fires when the episode counts add up to fewer levels than the theme has.
                Debugger.Assert(first == theme.levels.Length, "Data.Root : episodes of theme " + t + " do not cover its levels");
            }

            gameData.record = RecordStore.Load(GameData.Key, gameData.record);
            // Loading always starts on the first theme, whatever was played before.
            currentTheme = themes[0];
        }
    }

    public class Theme
    {
        public class Record
        {
            public bool IsOpened;
            public bool GainedReward;
        }

        public int Index { get; internal set; }
        [JsonIgnore]
        public int baseIndex;
        public Level[] levels;
        public Episode[] episodes;
        public Record record = new Record();
        /// <summary>
        /// Set only on load, so SaveContext must come after the data has been read.
        /// </summary>
        internal string key;

        public int LevelCount { get { return levels.Length; } }

        // Stores the theme record and the records of all its levels.
        public void SaveContext()
        {
            RecordStore.Store(key, record);
            foreach (Level level in levels)
                RecordStore.Store(level.key, level.record);
            PlayerPrefs.Save();
        }
    }

    public class Episode
    {
        public class Record
        {
            public bool IsOpened;
            public bool GainedReward;
        }

        // Number of consecutive levels of the theme in this episode, as the file gives it.
        public int levelCount;
        public int requireStarCount;
        public int rewardCoin;
        public Record record = new Record();
        [JsonIgnore]
        public List<Level> levels;
        internal string key;

        public void SaveContext()
        {
            RecordStore.Store(key, record);
            PlayerPrefs.Save();
        }
    }

    public class Level
    {
        public class Record
        {
            public bool Cleared;
            public int Grade;
            public int Score;
            public int StraightFailCount;
        }

        public int Index { get; internal set; }
        public Record record = new Record();
        internal Theme theme;
        internal Level previous;
        internal string key;

        /// <summary>
        /// A one-based number across themes: Index 0 of a theme with base 20 gives 21.
        /// </summary>
        public int GlobalIndex { get { return theme.baseIndex + Index + 1; } }

        // The very first level, and any level whose previous level (across themes) is cleared.
        public bool Opened
        {
            get { return record.Cleared || previous == null || previous.record.Cleared; }
        }

        /// <summary>
        /// One threshold per grade, read at Grade - 1 by the example run.
        /// </summary>
        public int[] scoreToReach = new int[3];

        public bool isTimerGame;
        public bool isClearShadedGame;
        public int ShadeCount;
        public bool isClearChocolateGame;
        public int SnowmanCount;
        public bool isGetTypesGame;
        public int[] numToGet = new int[6];
        public bool isTreasureGame;
        public int icePop;
        public int icecreamCone;
        public bool isSpecialJewelGame;
        /// <summary>
        /// Nine counts, indexed by SJ_COMBINE_TYPE.
        /// </summary>
        public int[] specialJewels = new int[9];
        public bool isPenguinGame;
        public int numberOfPenguin;
        public bool isYetiGame;
        public int yetiHealth;

        public bool enableSpiralSnow;
        public int movePerSpiralSnow;
        public int maxSpiralSnowCount;
        public int minSpiralSnowCount;
        public int spiralSnowSpawnCountPerMove;
    }

    public class GameData
    {
        public class Record
        {
            public bool Rated;
            public bool Liked;
            public int BestCombo;
            public int TotalClearedLevelCount;
            public int ADFreeDailyExposeCount;
            public int ADFreeTotalExposeCount;
            public int StraightWinCount;
            public bool LinerUnlocked;
            public bool BombUnlocked;
            public bool RainbowUnlocked;
            public bool HammerUnlocked;
            public bool MoveUnlocked;
            public bool TimeUnlocked;
            public bool CrossUnlocked;
            public bool SwapUnlocked;
            public int FanLetterExposeCount;
            public bool SentFanLetter;
            public int packageBuyToMonth;
            public int startBundleViewDate;
        }

        internal const string Key = "Data.GameData";

        public Record record = new Record();

        public void SaveContext()
        {
            RecordStore.Store(Key, record);
            PlayerPrefs.Save();
        }
    }

    // Records are kept in PlayerPrefs as JSON strings, one key per record.
    internal static class RecordStore
    {
        /// <summary>
        /// Records hold public fields, not properties, so without IncludeFields they would
        /// serialize as empty objects.
        /// </summary>
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T Load<T>(string key, T fallback)
        {
            // When the key is missing, the fallback object itself is returned.
            return PlayerPrefs.HasKey(key) ? JsonSerializer.Deserialize<T>(PlayerPrefs.GetString(key), options) : fallback;
        }

        public static void Store<T>(string key, T record)
        {
            // Only sets the string; callers save PlayerPrefs themselves.
            PlayerPrefs.SetString(key, JsonSerializer.Serialize(record, options));
        }
    }
}
