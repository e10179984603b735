// Stand-in for the maker's PriveLio framework: shop catalogue, ads and social sign-in (no servers).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio
{
    public static class Context
    {
        static Store.UncleBill uncleBill;

        // The catalogue, loaded once from Resources "Shop" (src/Resources/Shop.json).
        public static Store.UncleBill UncleBill => uncleBill ??= Store.UncleBill.Load();
        public static AdManager AdManager { get; } = new AdManager();
        public static SocialPlatformBase SocialPlatformBase { get; private set; } = new SocialPlatformBase();

        // A restart reloads the catalogue and starts signed out with nothing reported.
        static Context() { EngineLoop.Resetting += () => { uncleBill = null; SocialPlatformBase = new SocialPlatformBase(); }; }
    }

    public class AdManager
    {
        public void Stop() { Debug.Log("AdManager.Stop"); }
    }

    public class SocialPlatformBase
    {
        public bool Authenticated { get; private set; }

        // What SocialInfoReporter reported, by record name.
        public readonly Dictionary<string, int> Reported = new Dictionary<string, int>();

        public void Authenticate(Action<bool> done)
        {
            Authenticated = true;
            Debug.Log("SocialPlatform.Authenticate");
            done(true);
        }

        public void UnAuthenticate() { Authenticated = false; }
        public void ShowAchievementsUI() { Debug.Log("SocialPlatform.ShowAchievementsUI"); }
        public void ShowLeaderboardUI() { Debug.Log("SocialPlatform.ShowLeaderboardUI"); }

        public void Report(string id, int value)
        {
            Reported[id] = value;
            Debug.Log("SocialPlatform.Report " + id + " " + value);
        }
    }

    public static class SocialInfoReporter
    {
        public static void SyncAchievements()
        {
            var record = DataContainer<Data.Root>.Data.gameData.record;
            Context.SocialPlatformBase.Report("TotalClearedLevelCount", record.TotalClearedLevelCount);
            Context.SocialPlatformBase.Report("BestCombo", record.BestCombo);
        }

        public static void SyncLeaderBoard()
        {
            Context.SocialPlatformBase.Report("TotalStarCount", DataContainer<Data.Root>.Data.TotalStarCount);
        }
    }
}
