using System.Collections.Generic;
using System.Runtime.Loader;
using Classes.Core;
using Classes.Core.Storage;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

public class IsolationTests
{
    static int runs;

    [Fact]
    public void EachRunHasFreshStaticsAndSaveData()
    {
        var heard = new List<int>();
        Isolated.Run(nameof(FreshBody), heard);
        Isolated.Run(nameof(FreshBody), heard);
        Assert.Equal(2, heard.Count); // the first run's listener did not hear the second run's broadcast
    }

    static void FreshBody(List<int> heard)
    {
        Assert.NotSame(AssemblyLoadContext.Default, AssemblyLoadContext.GetLoadContext(typeof(GameMessenger).Assembly));
        Assert.Equal(1, ++runs);
        Assert.Equal(0, Time.frameCount);
        Assert.Equal(0, GameDatabaseController.VirtualCurrencyAmount);
        GameMessenger.AddEventListener("Ping", () => heard.Add(1));
        GameMessenger.Broadcast("Ping");
        GameDatabaseController.VirtualCurrencyAmount = 5;
        Engine.Step();
    }
}
