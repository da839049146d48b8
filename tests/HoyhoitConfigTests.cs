/*
 * Checks that HoyhoitConfig.Load returns two empty strings for a config file that is missing,
 * truncated, a JSON array, or holds a non-string baseUrl. It also checks that Save, even over a
 * corrupt file, writes exactly baseUrl and apiKey and creates the folder. Every test rewrites or
 * wipes the shared config folder first, and MainFormTests uses the same folder, so parallel test
 * runs are turned off for the whole assembly.
 */
using System.Text.Json.Nodes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HoyhoitLauncher.Tests;

public class HoyhoitConfigTests
{
    /// <summary>Empties ~/.hoyhoit, which must lie in the temporary HOME the test host was given.</summary>
    internal static void ResetConfigDir()
    {
        // The recursive delete below runs only if ConfigDir lies under the temp path, so a run
        // without the temporary HOME fails here rather than deleting that folder.
        Assert.StartsWith(Path.GetTempPath(), HoyhoitConfig.ConfigDir);
        if (Directory.Exists(HoyhoitConfig.ConfigDir)) Directory.Delete(HoyhoitConfig.ConfigDir, true);
    }

    internal static void WriteConfig(string json)
    {
        ResetConfigDir();
        Directory.CreateDirectory(HoyhoitConfig.ConfigDir);
        File.WriteAllText(HoyhoitConfig.ConfigPath, json);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("{ \"baseUrl\": ")]
    [InlineData("[\"http://a\", \"key\"]")]
    [InlineData("{ \"baseUrl\": 5, \"apiKey\": \"key\" }")]
    public void Load_returns_empty_values_for_a_missing_or_unusable_file(string? json)
    {
        if (json is null) ResetConfigDir();
        else WriteConfig(json);

        // A null json tests the case with no folder at all; each other case writes a file that
        // Load must treat as unusable.
        Assert.Equal(("", ""), HoyhoitConfig.Load());
    }

    [Fact]
    public void Save_over_a_corrupt_file_leaves_only_the_two_values()
    {
        WriteConfig("{ \"theme\": ");

        HoyhoitConfig.Save("http://a", "key");

        var root = JsonNode.Parse(File.ReadAllText(HoyhoitConfig.ConfigPath))!.AsObject();
        Assert.Equal(new[] { "baseUrl", "apiKey" }, root.Select(p => p.Key));
        Assert.Equal(("http://a", "key"), HoyhoitConfig.Load());
    }

    [Fact]
    public void Save_creates_the_config_folder()
    {
        ResetConfigDir();

        HoyhoitConfig.Save("http://a", "key");

        Assert.Equal(("http://a", "key"), HoyhoitConfig.Load());
    }
}
