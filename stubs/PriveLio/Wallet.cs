// Stand-in for the maker's PriveLio framework: the player's item counts, kept in PlayerPrefs on Save.
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio
{
    public static class Wallet
    {
        // Counts read or changed since the last restart; written to PlayerPrefs only by Save.
        static readonly Dictionary<string, int> counts = new Dictionary<string, int>();

        static Wallet() { EngineLoop.Resetting += counts.Clear; }

        public static int GetItemCount(string id)
        {
            if (!counts.TryGetValue(id, out int n))
                counts[id] = n = PlayerPrefs.GetInt("Wallet." + id);
            return n;
        }

        public static void Gain(string id, int count, string reason = null) { counts[id] = GetItemCount(id) + count; }

        // Refuses (false, nothing taken) when there are fewer than count.
        public static bool Use(string id, int count)
        {
            int n = GetItemCount(id);
            if (n < count)
                return false;
            counts[id] = n - count;
            return true;
        }

        public static void Save()
        {
            foreach (var pair in counts)
                PlayerPrefs.SetInt("Wallet." + pair.Key, pair.Value);
            PlayerPrefs.Save();
        }
    }
}
