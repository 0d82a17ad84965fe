// Test helper: runs the example host on typed commands, as a player would, with the save in a
// fresh folder.
using System;
using System.IO;
using System.Linq;
using Xunit;

// The engine stand-in is one static world, so tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    /// <summary>
    /// Starts the host at the scene, with save.json holding the given text if any, runs the
    /// commands (one a line) and returns all it printed.
    /// </summary>
    public static string Play(string commands, string scene = "Menu", string save = null)
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        if (save != null) File.WriteAllText(Path.Combine(dir, "save.json"), save);

        var output = new StringWriter();
        int height = UnityEngine.Screen.height;   // a test may set the screen before the game starts
        var host = new Host(output);
        UnityEngine.Screen.height = height;
        host.Start(scene);
        foreach (string line in commands.Split('\n'))
            if (!host.Run(line)) break;
        return output.ToString();
    }

    public static string SavePath => Path.Combine(UnityEngine.Application.persistentDataPath, "save.json");

    /// <summary>
    /// A save to continue from: quota day in the given scene with 2000 money, 5000 debt and a
    /// quota of 500; more JSON fields (",\"money\":100") override these.
    /// </summary>
    public static string Save(string scene, string fields = "") =>
        "{\"sceneName\":\"" + scene + "\",\"money\":2000,\"totalDebt\":5000,\"weeklyQuota\":500," +
        "\"weekNumber\":1,\"quotaGrowthPerWeek\":100,\"currentDay\":8,\"currentHour\":9," +
        "\"daysUntilBandits\":0,\"banditsPending\":true,\"joy\":50,\"energy\":50,\"food\":50," +
        "\"health\":100,\"perkPoints\":3,\"upgradelevels\":[1,1,0,0,0,0],\"unlockedPerks\":[]" + fields + "}";

    /// <summary>
    /// Clicks through dialogue: a click while a line types shows it whole, the next goes on.
    /// </summary>
    public static string Talk(int clicks) => string.Concat(Enumerable.Repeat("click 0 0\nwait 2\n", clicks));
}
