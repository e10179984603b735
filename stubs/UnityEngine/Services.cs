// Stand-in for the Unity engine (UnityEngine): logging, Application, WWW, PlayerPrefs (a JSON file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine;

public enum LogType { Error, Log, Exception }

public static class Debug
{
    public static void Log(object message) => Write(message, "", LogType.Log);
    public static void LogError(object message) => Write(message, Environment.StackTrace, LogType.Error);

    internal static void Write(object message, string stackTrace, LogType type)
    {
        string text = message?.ToString() ?? "Null";
        Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
        Application.Raise(text, stackTrace ?? "", type);
    }
}

public static class Application
{
    public delegate void LogCallback(string condition, string stackTrace, LogType type);
    public static event LogCallback logMessageReceived;
    internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

    /// <summary>
    /// Only writes "Application.OpenURL " and the URL to the log, where tests count it; Unity opens
    /// the URL in the system's browser.
    /// </summary>
    public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
    /// <summary>
    /// Only logs, while a built Unity player shuts down here.
    /// </summary>
    public static void Quit() => Debug.Log("Application.Quit");
}

public class WWW
{
    public static string UnEscapeURL(string s) => System.Net.WebUtility.UrlDecode(s);
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

public static class PlayerPrefs
{
    static string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameScripts");
    static Dictionary<string, object> values;

    // Not Unity API: where playerprefs.json lives. Setting it drops the values in memory and loads that folder's file.
    public static string Folder { get => folder; set { folder = value; values = null; Load(); } }

    static string FilePath => Path.Combine(folder, "playerprefs.json");

    static Dictionary<string, object> Load()
    {
        if (values != null) return values;
        values = new();
        if (File.Exists(FilePath))
            foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                values[kv.Key] = kv.Value.ValueKind == JsonValueKind.Number ? kv.Value.GetInt32() : kv.Value.GetString();
        return values;
    }

    public static void SetInt(string key, int value) => Load()[key] = value;
    public static int GetInt(string key, int defaultValue = 0) => Load().TryGetValue(key, out object v) && v is int i ? i : defaultValue;
    public static void SetString(string key, string value) => Load()[key] = value;
    public static string GetString(string key, string defaultValue = "") => Load().TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    public static bool HasKey(string key) => Load().ContainsKey(key);

    public static void Save()
    {
        Directory.CreateDirectory(folder);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(Load()));
    }
}
