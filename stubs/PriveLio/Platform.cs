// Stand-in for the maker's PriveLio framework: platform helpers (recover point, quit, random order).
using System;
using UnityEngine;

namespace PriveLio
{
    public static class Platform
    {
        public static void SetRecoverPoint(string name)
        {
            PlayerPrefs.SetString("RecoverPoint", name);
            PlayerPrefs.Save();
        }
    }

    public static class NativeInterface
    {
        public static void ApplicationQuit() { Application.Quit(); }
    }

    public static class BMTool
    {
        // Calls f once for each index from..to (inclusive) in random order; stops when f returns false.
        public static void ExecuteForEachRandomIndex(int from, int to, Func<int, bool> f)
        {
            int[] order = new int[to - from + 1];
            for (int i = 0; i < order.Length; i++)
                order[i] = from + i;
            for (int i = order.Length - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                (order[i], order[j]) = (order[j], order[i]);
            }
            foreach (int index in order)
                if (!f(index))
                    return;
        }
    }
}
