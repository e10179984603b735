// Stand-in for the maker's PriveLio framework: shop catalogue and billing (no store: unpaid unless a test pays).
global using Store = PriveLio.Store; // lets `Store.UncleBill` resolve in files that have `using PriveLio;`
using System;
using System.Text.Json;
using UnityEngine;

namespace PriveLio
{
    public class ShopItem
    {
        public class Reward { public string itemId; public int count; }

        public string id, priceId, price;
        public bool consumable;
        public Reward[] rewards;

        public string GetPriceID() => priceId;
    }

    public class InventoryItem { public string id, name; }
}

namespace PriveLio.Store
{
    public class UncleBill
    {
        public ShopItem[] shopItems;
        public InventoryItem[] inventoryItems;

        public ShopItem GetShopItemByID(string id) => Array.Find(shopItems, i => i.id == id);
        public InventoryItem GetInventoryItemByID(string id) => Array.Find(inventoryItems, i => i.id == id);

        internal static UncleBill Load() =>
            JsonSerializer.Deserialize<UncleBill>(Resources.Load<TextAsset>("Shop").text, new JsonSerializerOptions { IncludeFields = true });

        static bool payNext;
        static int restarts; // a restart loses the purchases still waiting for an answer, and PayNext

        static UncleBill() { EngineLoop.Resetting += () => { restarts++; payNext = false; }; }

        // Test-only: the next answer of AskForBuy is paid (true).
        public static void PayNext() { payNext = true; }

        // Answers on the next frame: unpaid, unless PayNext was called before the answer.
        public static void AskForBuy(string priceId, bool consumable, Action<bool> done)
        {
            Debug.Log("UncleBill.AskForBuy " + priceId);
            int asked = Time.frameCount, run = restarts;
            Action<float> answer = null;
            answer = dt =>
            {
                if (run == restarts && Time.frameCount == asked)
                    return;
                EngineLoop.Tick -= answer;
                if (run != restarts)
                    return;
                bool paid = payNext;
                payNext = false;
                done(paid);
            };
            EngineLoop.Tick += answer;
        }
    }
}

namespace PriveLio.Store.PromotionPlanner
{
    public class Plan
    {
        public class Item { public string item; }

        public string name, text;
        public Item[] items;
    }
}
