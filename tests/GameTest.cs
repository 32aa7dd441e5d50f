using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start command does, in a data folder of its own, and fails the test when
/// a script threw.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
    protected readonly StringWriter Console = new StringWriter();
    readonly TextWriter original = System.Console.Out;
    protected GameHost Host;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        System.Console.SetOut(Console);
    }

    public void Dispose()
    {
        System.Console.SetOut(original);
        Directory.Delete(DataDir, true);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    protected GameHost Start() => Host = GameHost.Start();

    /// <summary>Starts the game with this save, as a player who has played before.</summary>
    protected GameHost StartWith(Action<DataController> save)
    {
        Start();
        save(DataController.data);
        DataController.data.Save();
        return Start();
    }

    /// <summary>Starts with 70 diamonds and this best height, and climbs to it.</summary>
    protected string StartFromTheBestHeight(int bestHeight, float seconds)
    {
        StartWith(d =>
        {
            d.diamonds = 70;
            d.bestHeight = bestHeight;
        });
        return Run("startFromTheBestHeight\nwait " + seconds);
    }

    /// <summary>Runs the commands, one a line, and returns the last status line.</summary>
    protected string Run(string commands) => commands.Split('\n').Select(Host.Execute).ToList().Last();

    protected static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    protected GameObject Moving => Host.Stack.MovingTile;

    /// <summary>How far the moving tile is from the tile below, along the axis it slides on.</summary>
    protected float Offset()
    {
        Vector3 d = Moving.transform.localPosition - Field<Vector3>(Host.Stack, "lastTilePosition");
        return Field<bool>(Host.Stack, "isMovingOnX") ? d.x : d.z;
    }

    /// <summary>Taps in the first frame in which the tile's offset from the tile below is as wanted; returns the offset.</summary>
    protected float DropWhen(Func<float, bool> wanted)
    {
        for (int frame = 0; frame < 2000 && !wanted(Offset()); frame++) PlayerLoop.Frame();
        float offset = Offset();
        Assert.True(wanted(offset));
        Host.Tap();
        return offset;
    }

    protected float DropPerfect() => DropWhen(d => Math.Abs(d) < 0.195f);

    protected float DropMiss() => DropWhen(d => Math.Abs(d) > 6f);

    protected GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);

    protected static void Near(float expected, float actual, float tolerance = 0.01f)
    {
        Assert.InRange(actual, expected - tolerance, expected + tolerance);
    }
}
