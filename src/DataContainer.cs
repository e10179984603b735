using System.Text.Json;
using UnityEngine;

/// <summary>
/// Holds the one loaded T, read from the TextAsset "Data/" + typeof(T).Name on first use.
/// Setting null makes the next read load the file again.
/// </summary>
public static class DataContainer<T>
{
    private static T data;

    public static T Data
    {
        get
        {
            if (data == null)
            {
                TextAsset asset = Resources.Load<TextAsset>("Data/" + typeof(T).Name);
                PriveLio.Diagnostics.Debugger.Assert(asset != null, "DataContainer : no data file for " + typeof(T).Name);
                data = JsonSerializer.Deserialize<T>(asset.text, new JsonSerializerOptions { IncludeFields = true });
            }
            return data;
        }
        set { data = value; }
    }
}
