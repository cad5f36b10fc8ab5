using System;
using System.Collections.Generic;
using System.IO;
using Classes.Core;
using Classes.Core.Storage;
using Example;
using UnityEngine.Host;
using Xunit;

/// <summary>What the job tests share: the start's scene inside an Isolated.Run body, save folders, output order.</summary>
public static class JobScene
{
    const string LevelNumberKey = "Levels.CurrentLevelNumber";

    /// <summary>The start's scene as its program builds it (with a gyroscope) at the zero-based level; its commands.</summary>
    public static Commands Build(int levelNumber = 0, SceneOptions options = null)
    {
        Engine.Reset();
        Engine.GyroscopeSupported = true;
        GameDatabaseController.Database.SetInt(LevelNumberKey, levelNumber);
        SceneBuilder.Build(options ?? new SceneOptions());
        return new Commands();
    }

    /// <summary>Runs the command lines; returns what they printed.</summary>
    public static string Play(this Commands commands, string lines) => Printed(() =>
    {
        foreach (string line in lines.Split('\n'))
            commands.Execute(line);
    });

    /// <summary>What the action prints.</summary>
    public static string Printed(Action act)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            act();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>The names of these argument-less events, in the order they are broadcast.</summary>
    public static List<string> Listen(params string[] events)
    {
        var heard = new List<string>();
        foreach (string name in events)
            GameMessenger.AddEventListener(name, () => heard.Add(name));
        return heard;
    }

    /// <summary>A save folder the start begins at this zero-based level with (Isolated.Start "--save" it).</summary>
    public static void InSaveFolder(int levelNumber, Action<string> test)
    {
        string folder = Path.Combine(Path.GetTempPath(), "tests-save-" + Guid.NewGuid().ToString("N"));
        try
        {
            Isolated.Run(typeof(JobScene), nameof(SaveLevel), folder, levelNumber);
            test(folder);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    static void SaveLevel(string folder, int levelNumber)
    {
        Engine.PersistentDataPath = folder;
        GameDatabaseController.Database.SetInt(LevelNumberKey, levelNumber);
    }

    /// <summary>Each part occurs in the output after the one before it.</summary>
    public static void InOrder(string output, params string[] parts)
    {
        int at = 0;
        foreach (string part in parts)
        {
            int found = output.IndexOf(part, at, StringComparison.Ordinal);
            Assert.True(found >= 0, "'" + part + "' after position " + at + " in:\n" + output);
            at = found + part.Length;
        }
    }
}
