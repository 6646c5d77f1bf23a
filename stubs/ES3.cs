// Stand-in for Easy Save 3: values kept by key in one JSON file under Application.persistentDataPath.
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public static class ES3
{
    static string FilePath => Path.Combine(Application.persistentDataPath, "SaveFile.es3");

    static JsonObject Read() => File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject : new JsonObject();

    public static void Save<T>(string key, T value)
    {
        var all = Read();
        all[key] = JsonSerializer.SerializeToNode(value);
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, all.ToJsonString());
    }

    /// <summary>The saved value, or defaultValue when the key was never saved.</summary>
    public static T Load<T>(string key, T defaultValue) => Read().TryGetPropertyValue(key, out var node) ? node.Deserialize<T>() : defaultValue;
}
