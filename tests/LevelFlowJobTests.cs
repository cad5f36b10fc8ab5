/*
 * Checks the level flow end to end through the example program's scene. Some tests feed command
 * lines to Isolated.Start and match the printed trace in order with InOrder. Others build the
 * scene inside an Isolated.Run body with JobScene.Build and read objects directly after Play.
 * Tests that use InSaveFolder start the program twice on one save folder, so the level reached and
 * the tutorial already seen carry from the first run into the second.
 */
using System.Linq;
using Classes.Impl.Fluid;
using Classes.Impl.Levels;
using Classes.Impl.Levels.Chunks;
using Classes.Impl.Levels.Chunks.Environment;
using Classes.Impl.Levels.Chunks.Environment.Motion;
using Classes.Impl.Levels.Chunks.Environment.TubeSystem;
using Classes.Impl.Levels.UI;
using Classes.Impl.Voxels;
using Classes.Impl.Voxels.Core;
using Example;
using UnityEngine;
using Xunit;
using static JobScene;

/// <summary>Jobs J1-J9 (level flow) through the start's scene.</summary>
public class LevelFlowJobTests
{
    [Fact]
    public void J1_StartPlaysLevelOneAfterItsPreview()
    {
        // The first wait shows level 1, attempt 1. InOrder then needs activation, the end of the
        // preview and emission only after the second "> wait 1.5", so they all come within 3 s.
        string output = Isolated.Start("wait 1.5\nscreen\nwait 1.5");
        Assert.Contains("[event] LevelPreviewStarted", output);
        InOrder(output, "[event] LevelStarted level 1 (chunks 0 1), preview",
                "[screen] LevelInfoTab/LevelNumber: LEVEL 1", "[screen] LevelInfoTab/TryNumber: ATTEMPT 1",
                "> wait 1.5", "[event] LevelActivated", "[event] LevelPreviewFinished", "[fluid] emitting from 2 emitter(s)");
    }

    [Fact]
    public void J2_DoubleTapSpeedsThePreview()
    {
        // Unskipped, the level activates at ~2.8 s.
        string output = Isolated.Start("wait 1.4\nscreen\ndoubletap\nwait 0.6\nscreen");
        // The double tap comes at 1.4 s, and the level activates before the screen at 2.0 s.
        // Without the skip it would activate at about 2.8 s.
        InOrder(output, "[screen] UI/PreviewSkipLabel: DOUBLE TAP TO SKIP", "> doubletap", "> wait 0.6", "[event] LevelActivated", "> screen");
    }

    [Fact]
    public void J3_TutorialShowsItsPageOnceAndOkActivates() => InSaveFolder(2, save =>
    {
        // A save at index 2 starts level 3, whose Dig tutorial pops up after the preview.
        string first = Isolated.Start("wait 5.2\nscreen\nclick OnOkeyClick\nwait 1", "--save", save);
        InOrder(first, "[event] LevelStarted level 3 (chunks 0 2, tutorial Dig), preview", "[event] LevelPreviewFinished",
                "[event] LevelPopupShown Tutorial", "[screen] Tutorial/Dig: SWIPE TO DIG THE SAND", "> click OnOkeyClick", "[event] LevelActivated");
        // IndexOf finds the first LevelActivated, so this rules out any activation before the
        // click, which InOrder alone would let pass.
        Assert.True(first.IndexOf("LevelActivated") > first.IndexOf("> click OnOkeyClick"), first);

        // The same save skips the tutorial on the second start, so having seen it was saved, while
        // the uncompleted level is still level 3.
        string second = Isolated.Start("wait 3", "--save", save);
        InOrder(second, "tutorial Dig), preview", "[event] LevelActivated");
        Assert.DoesNotContain("LevelPopupShown Tutorial", second);
    });

    [Fact]
    public void J4_FilledEndTubeCompletesRewardsSavesAndNextStartsLevelTwo() => InSaveFolder(0, save =>
    {
        // At 4.5 s the level is active. Thirty particles into EndTube complete it, grant 10
        // currency and show the popup, and Next loads level 2 with chunks 1 and -2.
        string output = Isolated.Start("wait 4.5\nfluid EndTube 30\nwait 1.5\nscreen\nclick OnNextLevelClick\nwait 3.5", "--save", save);
        InOrder(output, "[fluid] 30 particles reach EndTube", "[event] LevelCompleted", "[event] VirtualCurrencyAmountChanged 10",
                "[event] LevelPopupShown LevelCompleted", "[screen] Completed/Title: LEVEL 1 COMPLETED", "[screen] Completed/Reward: +10",
                "[screen] Popup/Gems: 10", "> click OnNextLevelClick", "[event] LevelLoadingStarted",
                "[event] LevelStarted level 2 (chunks 1 -2), preview", "[event] LevelActivated");

        // A new start on the same save begins at level 2, so completion saved the level number.
        Assert.Contains("[event] LevelStarted level 2 ", Isolated.Start("wait 1", "--save", save));
    });

    [Fact]
    public void J5_FailedLevelStopsOffersReviveAndPlayAgain() => Isolated.Run(nameof(FailBody));

    static void FailBody()
    {
        Commands commands = Build();
        // Collects only these two events, in the order they are broadcast.
        var heard = Listen(LevelsController.LevelFailedEN, LevelsController.CurrentLevelResumedEN);
        commands.Play("wait 14"); // emitters run dry at ~10.8 s, the level fails 3 s later
        Transform mover = Object.FindObjectOfType<LevelItemMovement>().transform;
        var menu = (UILevelMenuPopup) UILevelPopupController.Instance.CurrentActiveContent;
        Assert.Equal(new[] { "LevelFailed" }, heard);
        // The failure opens the menu in the GameOver context with the revive offer.
        Assert.Equal((UILevelMenuPopup.LevelMenuContext.GameOver, UILevelMenuPopup.RWShowContext.Revive), (menu.CurrentContext, menu.CurrentRWContext));
        float x = mover.position.x;
        commands.Play("wait 0.5");
        Assert.Equal(x, mover.position.x); // moving items stop

        // Skip on the revive offer resumes the same level: CurrentLevelResumed follows, the level
        // is active again, and the item moves again.
        string revived = commands.Play("click OnSkipClick\nwait 0.5");
        Assert.Equal(new[] { "LevelFailed", "CurrentLevelResumed" }, heard);
        Assert.True(Level.Current.IsLevelActivated);
        Assert.NotEqual(x, mover.position.x);
        Assert.DoesNotContain("[fluid] emitting", revived); // a restarted emitter shows for a frame

        // With no revive on the second failure, OnPlayClick restarts the level as attempt 2, which
        // is active 1.5 s later.
        commands.Play("wait 3.5\nclick OnPlayClick\nwait 1.5"); // fails again, no revive this time
        Assert.Equal("ATTEMPT 2", UILevelInfoPanel.Instance.TryNumber.text);
        Assert.True(Level.Current.IsLevelActivated);
    }

    [Fact]
    public void J6_RestartSubmitsAndResetsTheScoreForAttemptTwo()
    {
        // "(chunks 0 1)\n" ends right at the newline, so the restarted attempt has no preview.
        // "SCORE: 1\n" shows the score was reset before the gate was filled again: it reads 1, not
        // 2.
        string output = Isolated.Start("wait 4\nfluid GateTube 10\nclick OnRestartClick\nwait 1.5\nscreen\nfluid GateTube 10\nwait 0.5\nscreen");
        InOrder(output, "[event] InputTubeFilledBase GateTube", "> click OnRestartClick", "[event] LevelStarted level 1 (chunks 0 1)\n", "[screen] LevelInfoTab/TryNumber: ATTEMPT 2",
                "[event] InputTubeFilledBase GateTube", "[screen] ScoreTab/Score: SCORE: 1\n");
    }

    [Fact]
    public void J7_MenuPausesAndOffersSkipFromTheThirdAttempt()
    {
        // The emitters of an attempt run dry 8 s after it starts unless time stands still.
        string output = Isolated.Start("wait 3\nclick OnRestartClick\nwait 1\nclick OnRestartClick\nwait 1\nclick OnMenuClick\nwait 9\nscreen\n" +
                                       "click Hide\nwait 0.1\nclick OnMenuClick\nwait 0.5\nscreen\nclick Hide\nwait 8\nclick OnMenuClick\nclick OnSkipClick\nwait 1.5");
        // Two restarts make the third attempt, so the menu offers SKIP LEVEL. The emitters stop
        // only after the second Hide and the 8 s wait, and Skip then starts level 2.
        InOrder(output, "[event] LevelPopupShown Menu Pause", "> wait 9", "[screen] Menu/PauseTitle: PAUSE", "[screen] RWButton/Label: SKIP LEVEL",
                "[screen] LevelInfoTab/LevelNumber: LEVEL 1", "[screen] LevelInfoTab/TryNumber: ATTEMPT 3", "> click Hide", "[event] LevelPopupHide",
                "> wait 0.5", "[screen] Menu/PauseTitle: PAUSE", "[fluid] emitters stopped", "> click OnSkipClick", "[event] LevelStarted level 2 ");
        // During the 9 s pause the emitters would run dry if time moved, so no "emitters stopped"
        // between that wait and Hide shows the menu stops time.
        int paused = output.IndexOf("> wait 9");
        Assert.DoesNotContain("emitters stopped", output.Substring(paused, output.IndexOf("> click Hide") - paused));
    }

    [Fact]
    public void J8_UpsideDownLevelFlipsCameraItemsScrollbarAndWind() => Isolated.Run(nameof(UpsideDownBody));

    static void UpsideDownBody()
    {
        // A negative orthographic size turns the camera image upside down.
        Commands commands = Build(3); // level 4: chunks 1 3, upside-down
        commands.Play("wait 3.5");
        Assert.True(Camera.main.orthographicSize < 0f);
        // Each input tube's fill label turns 180° in the world on the flipped level, checked to 3
        // decimals.
        Assert.All(Level.Current.GetComponentsInChildren<InputTube>(), tube => Assert.Equal(180f, tube.UIFillPercentageLabel.transform.eulerAngles.z, 3));
        Assert.Equal(0.25f, UILevelScrollbar.Instance.GetDepthFromValue(0.25f)); // upright: 0.75
        commands.Play("click OnWindClick\nclick OnLeftWindClick");
        Assert.Equal(90f, FluidController.Instance.FluidWind.transform.eulerAngles.y, 3); // blows right in the world: left on the flipped screen
    }

    [Fact]
    public void J9_NegativeChunkIndexMirrorsChunkCollidersAndItems() => Isolated.Run(nameof(MirrorBody));

    static void MirrorBody()
    {
        // A negative index mirrors the second chunk: its transform is scaled by a negative x, and
        // its IsXFlipped flag is set.
        Commands commands = Build(1); // level 2: chunks 1 -2
        commands.Play("wait 3.5");
        Chunk chunk = Level.Current.Chunks[1];
        Assert.True(chunk.IsXFlipped && chunk.transform.localScale.x < 0f);
        // The mirror carries the gem's prefab x of -1.5 to 1.5 in the world.
        Assert.Equal(1.5f, chunk.GetComponentInChildren<Gem>().transform.position.x, 3); // -1.5 in the prefab
        // The label's world scale in x is positive, so it is counter-flipped inside the mirrored
        // chunk.
        Assert.True(chunk.GetComponentInChildren<EndTube>().UIFillPercentageLabel.transform.lossyScale.x > 0f); // its label reads unmirrored

        VoxelMap map = chunk.VoxelMapController.VoxelMap;
        // The hole's centre is taken in the map's local space and carried to the world through the
        // mirrored transform.
        Vector3 hole = map.transform.TransformPoint(new Vector3(-1f, 0f, 0f));
        VoxelMapDiggingController.Instance.PerformDigging(hole, 0.3f, 0);
        EdgeCollider2D[] outline = map.GetComponentsInChildren<EdgeCollider2D>().Where(c => c.enabled).ToArray();
        Assert.NotEmpty(outline);
        // Every point of every enabled edge collider lies within 0.29 to 0.31 of the hole's
        // centre. So after digging, the outline is the 0.3 circle around the hole, in world space
        // despite the mirror.
        foreach (EdgeCollider2D edge in outline)
            foreach (Vector2 point in edge.points)
                Assert.InRange(Vector2.Distance(edge.transform.TransformPoint(point), hole), 0.29f, 0.31f);
    }
}
