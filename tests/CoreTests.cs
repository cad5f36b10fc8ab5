using System;
using System.Collections.Generic;
using System.IO;
using Classes.Core;
using Classes.Core.Effects;
using Classes.Core.Sound;
using Classes.Core.States;
using Classes.Core.Storage;
using Classes.Impl.Missions;
using Classes.Impl.Utils;
using Classes.Impl.VirtualCurrency;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

/// <summary>The messenger, the scheduler under pause and the saved database.</summary>
public class CoreTests
{
    sealed class Ear
    {
        public int Heard;
        public void Hear() => Heard++;
    }

    [Fact]
    public void BroadcastReachesOnlyListenersOfItsNameAndSignature() => Isolated.Run(nameof(RoutingBody));

    static void RoutingBody()
    {
        var log = new List<string>();
        GameMessenger.AddEventListener("A", () => log.Add("A()"));
        GameMessenger.AddEventListener<int>("A", i => log.Add("A(" + i + ")"));
        GameMessenger.AddEventListener<string>("A", s => log.Add("A(string)"));
        GameMessenger.AddEventListener<int, string>("A", (i, s) => log.Add("A(" + i + "," + s + ")"));
        GameMessenger.AddEventListener("B", () => log.Add("B()"));
        GameMessenger.Broadcast("A");
        GameMessenger.Broadcast("A", 1);
        GameMessenger.Broadcast("A", 2, "x");
        Assert.Equal(new[] { "A()", "A(1)", "A(2,x)" }, log);

        // As the missions do: a new delegate of the same method and target removes the listener, no other.
        Ear ear = new Ear(), other = new Ear();
        GameMessenger.AddEventListener("C", new Action(ear.Hear));
        GameMessenger.AddEventListener("C", new Action(other.Hear));
        GameMessenger.RemoveEventListener("C", new Action(ear.Hear));
        GameMessenger.Broadcast("C");
        Assert.Equal((0, 1), (ear.Heard, other.Heard));
    }

    [Fact]
    public void ListenersChangedDuringABroadcastDoNotBreakIt() => Isolated.Run(nameof(ChangeDuringBroadcastBody));

    static void ChangeDuringBroadcastBody()
    {
        var log = new List<string>();
        Action first = null;
        first = () =>
        {
            log.Add("first");
            GameMessenger.RemoveEventListener("A", first);
            GameMessenger.AddEventListener("A", () => log.Add("added"));
        };
        GameMessenger.AddEventListener("A", first);
        GameMessenger.AddEventListener("A", () => log.Add("second"));
        GameMessenger.Broadcast("A");
        GameMessenger.Broadcast("A");
        Assert.Equal(new[] { "first", "second", "second", "added" }, log);
    }

    [Fact]
    public void SchedulerRunsWhileGameplayIsPaused() => Isolated.Run(nameof(SchedulerBody));

    static void SchedulerBody()
    {
        new GameObject("Gameplay").AddComponent<GameplayController>();
        GameplayController.Instance.PauseGameplay();
        Assert.Equal(0f, Time.timeScale);
        var log = new List<string>();
        GameScheduler.Schedule(1f, () => log.Add("1s at frame " + Time.frameCount));
        GameScheduler.ScheduleInNextFrame(() => log.Add("3 frames at frame " + Time.frameCount), 3);
        DelayedEvent cancelled = GameScheduler.Schedule(0.5f, () => log.Add("cancelled"));
        GameScheduler.Cancel(ref cancelled);
        Assert.Null(cancelled);
        Engine.Run(2f);
        Assert.Equal(new[] { "3 frames at frame 3", "1s at frame 60" }, log);
    }

    [Fact]
    public void SavedValuesSurviveARestart()
    {
        string folder = Path.Combine(Path.GetTempPath(), "tests-restart-" + Guid.NewGuid().ToString("N"));
        try
        {
            Isolated.Run(nameof(FirstLaunchBody), folder);
            Isolated.Run(nameof(SecondLaunchBody), folder);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    static GameObject Controllers()
    {
        var go = new GameObject("Controllers");
        go.AddComponent<VirtualCurrencyController>();
        go.SetActive(false); // MissionsController's Awake wants its mission order first
        go.AddComponent<MissionsController>().PreGeneratedMissionsIndexes = new List<int> { 0 };
        go.SetActive(true);
        return go;
    }

    static void FirstLaunchBody(string folder)
    {
        Engine.PersistentDataPath = folder;
        GameObject go = Controllers();
        go.GetComponent<VirtualCurrencyController>().Amount = 7;
        go.GetComponent<MissionsController>().OnCurrentMissionFinished(); // rank 1, +20 gems
        var taptic = go.AddComponent<TapticEffect>();
        Assert.True(taptic.IsTapticEnabled);
        taptic.SwitchEnabled();
        go.AddComponent<SoundController>().IsMuted = true;
        go.AddComponent<DaysPlayedCounter>();
        GameDatabaseController.Database.SetDate("RetentionsUtils.PrevLaunchDate", DateTime.Now.AddDays(-1)); // as if played yesterday
    }

    static void SecondLaunchBody(string folder)
    {
        Engine.PersistentDataPath = folder;
        GameObject go = Controllers();
        Assert.Equal(27, go.GetComponent<VirtualCurrencyController>().Amount);
        Assert.Equal(1, go.GetComponent<MissionsController>().CurrentRank);
        Assert.False(go.AddComponent<TapticEffect>().IsTapticEnabled);
        Assert.False(AudioListener.pause);
        go.AddComponent<SoundController>();
        Assert.True(AudioListener.pause); // the saved mute is applied at start
        Assert.Equal(2, go.AddComponent<DaysPlayedCounter>().DaysPlayed);
        Assert.Equal(0, GameDatabaseController.Database.GetInt("Never.Saved"));
        Assert.False(GameDatabaseController.Database.GetBool("Never.Saved"));
    }
}
