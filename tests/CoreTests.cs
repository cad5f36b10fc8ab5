/*
 * Tests the messenger, the scheduler while gameplay is paused, the database's reads of keys never
 * written, and the shine effect on UI images. Each fact runs its body through Isolated.Run, so the
 * messenger's listeners, the clocks and the saved values start empty every time. The bodies drive
 * frames with Engine.Run and then read the logs their callbacks filled.
 */
using System;
using System.Collections.Generic;
using Classes.Core;
using Classes.Core.States;
using Classes.Core.Storage;
using Classes.Impl.Utils;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using Xunit;

/// <summary>The messenger, the scheduler under pause and the database's missing keys.</summary>
public class CoreTests
{
    /// <summary>
    /// Counts its calls, so a test can tell which of two instances a removed listener belonged to.
    /// </summary>
    sealed class Ear
    {
        public int Heard;
        public void Hear() => Heard++;
    }

    [Fact]
    public void BroadcastReachesOnlyListenersOfItsNameAndSignature() => Isolated.Run(nameof(RoutingBody));

    static void RoutingBody()
    {
        // Listeners are told apart by name and by parameter types. Broadcast("A", 1) reaches only
        // the int listener, and ("A", 2, "x") only the int-string one. The string listener and "B"
        // are never broadcast, so they add nothing to the log.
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
        // The fresh delegate equals the stored one because delegate equality compares method and
        // target. It matches ear.Hear but not other.Hear, so the counts end as (0, 1).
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
        // In the first broadcast, "first" removes itself and adds a new listener, yet "second"
        // still runs and "added" does not. So a broadcast walks the listeners as they stood when
        // it began. The second broadcast then runs "second" and "added".
        GameMessenger.Broadcast("A");
        GameMessenger.Broadcast("A");
        Assert.Equal(new[] { "first", "second", "second", "added" }, log);
    }

    [Fact]
    public void SchedulerRunsWhileGameplayIsPaused() => Isolated.Run(nameof(SchedulerBody));

    static void SchedulerBody()
    {
        // Pausing sets timeScale to 0, so scaled time stops. The callbacks below must still fire,
        // on unscaled time and on frame counts.
        new GameObject("Gameplay").AddComponent<GameplayController>();
        GameplayController.Instance.PauseGameplay();
        Assert.Equal(0f, Time.timeScale);
        var log = new List<string>();
        GameScheduler.Schedule(1f, () => log.Add("1s at frame " + Time.frameCount));
        // Fires on the third frame, counted as the test expects from frame 0.
        GameScheduler.ScheduleInNextFrame(() => log.Add("3 frames at frame " + Time.frameCount), 3);
        DelayedEvent cancelled = GameScheduler.Schedule(0.5f, () => log.Add("cancelled"));
        // Cancel takes the handle by ref and clears it, so the 0.5 s callback never reaches the
        // log.
        GameScheduler.Cancel(ref cancelled);
        Assert.Null(cancelled);
        // Expecting "1s at frame 60" means frames of 1/60 s of unscaled time. The frame-count
        // callback comes first, at frame 3.
        Engine.Run(2f);
        Assert.Equal(new[] { "3 frames at frame 3", "1s at frame 60" }, log);
    }

    [Fact]
    public void NeverSavedKeysReadAsZeroAndFalse() => Isolated.Run(nameof(MissingKeyBody));

    static void MissingKeyBody()
    {
        // No key was ever saved in the fresh save folder, so these reads give the defaults 0 and
        // false rather than failing.
        Assert.Equal(0, GameDatabaseController.Database.GetInt("Never.Saved"));
        Assert.False(GameDatabaseController.Database.GetBool("Never.Saved"));
    }

    [Fact]
    public void ShineSweepsOnUnscaledTimeWithItsOwnMaterial() => Isolated.Run(nameof(ShineBody));

    static void ShineBody()
    {
        var image = new GameObject("Button", typeof(Image)).GetComponent<Image>();
        // UIImageShine puts its own copy in place of the shared material, so changes to the shine
        // property never touch the shared one, as the HasProperty check confirms.
        Material shared = image.material = new Material(Shader.Find("UI/Shine"));
        UIImageShine shine = image.gameObject.AddComponent<UIImageShine>();
        Assert.NotSame(shared, image.material);
        // With time stopped, the shine still moves after 0.35 s, so it runs on unscaled time. The
        // sweep goes from -0.3 to 1.3, and the accepted range brackets its midpoint of 0.5.
        Time.timeScale = 0f;
        Engine.Run(0.35f);
        Assert.InRange(shine.CurrentShineLocation, 0.2f, 1.2f); // half way from -0.3 to 1.3
        Assert.False(shared.HasProperty("_ShineLocation"));

        // Destroyed, it stops and lets its copy go.
        Material copy = shine.TargetMaterial;
        // The run of 0.1 s lets the destruction take effect. After it, the copy's shine location
        // no longer changes, and the copy compares equal to null, so it was destroyed along with
        // the object.
        UnityEngine.Object.Destroy(shine.gameObject);
        Engine.Run(0.1f);
        float location = copy.GetFloat("_ShineLocation");
        Engine.Run(0.2f);
        Assert.Equal(location, copy.GetFloat("_ShineLocation"));
        Assert.True(copy == null);
    }
}
