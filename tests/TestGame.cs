using System;
using System.IO;
using Host;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh on its own temporary data folder and drives it with the host's commands.
public abstract class TestGame : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "gametest_" + Guid.NewGuid().ToString("N"));

    protected TestGame()
    {
        Player.Start(dataDir);
    }

    // runs the commands in order and returns what they printed
    protected static string Run(params string[] commands)
    {
        var output = string.Empty;
        foreach (var c in commands) output += Player.Run(c);
        return output;
    }

    public virtual void Dispose()
    {
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
    }
}
