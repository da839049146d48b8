/*
 * Reads and writes the baseUrl and apiKey string fields of a JSON file in a .hoyhoit folder under
 * the user profile. Load returns empty strings when the file is missing or unreadable, or when a
 * field is absent. Save re-reads the existing file and overwrites only those two keys before
 * writing indented JSON back, so other properties survive a normal save.
 */
using System.Text.Json.Nodes;

namespace HoyhoitLauncher;

/// <summary>
/// ~/.hoyhoit/config.json 을 읽고 쓰는 부분.
/// </summary>
internal static class HoyhoitConfig
{
    public static string ConfigDir =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".hoyhoit");

    public static string ConfigPath => Path.Combine(ConfigDir, "config.json");

    /// <summary>현재 baseUrl, apiKey를 읽어온다. 없으면 빈 문자열을 돌려준다.</summary>
    public static (string BaseUrl, string ApiKey) Load()
    {
        if (!File.Exists(ConfigPath)) return ("", "");

        try
        {
            var root = JsonNode.Parse(File.ReadAllText(ConfigPath))?.AsObject();
            // If either key holds a non-string value, GetValue throws and the catch returns empty
            // strings for both fields, not just the bad one.
            return (
                root?["baseUrl"]?.GetValue<string>() ?? "",
                root?["apiKey"]?.GetValue<string>() ?? "");
        }
        catch
        {
            return ("", "");
        }
    }

    /// <summary>
    /// baseUrl, apiKey만 바꾼다. 그 밖의 설정은
    /// 손대지 않고 그대로 보존한다.
    /// </summary>
    public static void Save(string baseUrl, string apiKey)
    {
        Directory.CreateDirectory(ConfigDir);

        JsonObject root;
        if (File.Exists(ConfigPath))
        {
            try
            {
                // A file whose content is the JSON literal null parses to null and falls back to
                // an empty object.
                root = JsonNode.Parse(File.ReadAllText(ConfigPath))?.AsObject() ?? new JsonObject();
            }
            catch
            {
                // If the content won't parse, or its root isn't an object, AsObject or Parse
                // throws and a fresh object replaces it, so other settings are lost on this write.
                root = new JsonObject();
            }
        }
        else
        {
            root = new JsonObject();
        }

        root["baseUrl"] = baseUrl;
        root["apiKey"] = apiKey;

        var options = new System.Text.Json.JsonSerializerOptions { WriteIndented = true };
        File.WriteAllText(ConfigPath, root.ToJsonString(options) + Environment.NewLine);
    }
}
