/*
 * Checks how a level maps onto the screen: an upside-down level that is retried, a repeated chunk
 * flip event, the conversion between camera height and level depth, and tube fill targets. Each
 * fact hands a static body's name to Isolated.Run. The body builds the scene with Build, whose
 * argument is the zero-based level (Build(3) is level 4), then moves time on with command scripts
 * before asserting on Level.Current.
 */
using System.Collections.Generic;
using System.Linq;
using Classes.Core;
using Classes.Core.Utils.Extensions;
using Classes.Impl.Levels;
using Classes.Impl.Levels.Chunks;
using Classes.Impl.Levels.Chunks.Environment.TubeSystem;
using Example;
using UnityEngine;
using Xunit;
using static JobScene;

/// <summary>Retrying an upside-down level, flip events, level depth and the camera, and tube targets, on the start's scene.</summary>
public class LevelMappingTests
{
    /// <summary>
    /// Z rotation of every input tube's fill label in the current level; an upside-down level
    /// expects 180 on each.
    /// </summary>
    static float[] LabelAngles() => Level.Current.GetComponentsInChildren<InputTube>().Select(tube => tube.UIFillPercentageLabel.transform.eulerAngles.z).ToArray();

    [Fact]
    public void ARetryTurnsAnUpsideDownLevelOnce() => Isolated.Run(nameof(UpsideDownRetryBody));

    static void UpsideDownRetryBody()
    {
        Commands commands = Build(3); // level 4: upside-down
        List<string> heard = Listen(Level.LevelBecameUpsideDownEN);
        commands.Play("wait 3.5\nclick OnRestartClick\nwait 1"); // a retry has no preview: the new level turns at setup
        // Two events are expected, one for the level's first start and one for the level the retry
        // sets up.
        Assert.Equal(2, heard.Count);
        Assert.All(LabelAngles(), angle => Assert.Equal(180f, angle, 3));
        // A negative orthographic size is how the flipped camera shows, as the glitch check in
        // MetaJobTests also expects.
        Assert.True(Camera.main.orthographicSize < 0f);
    }

    [Fact]
    public void AnotherFlipEventKeepsAFlippedChunksLabelsMirrored() => Isolated.Run(nameof(FlipBody));

    static void FlipBody()
    {
        Build(1).Play("wait 1.5"); // level 2: chunks 1 -2
        Chunk flipped = Level.Current.Chunks[1];
        Transform label = flipped.GetComponentInChildren<EndTube>().UIFillPercentageLabel.transform;
        // Broadcasting the flip again for the already flipped chunk must leave its end tube label
        // mirrored at -1 rather than turn it back, while chunk 0's input labels stay at 1.
        GameMessenger.Broadcast(Chunk.ChunkXFlippedEN, flipped);
        Assert.Equal(-1f, label.localScale.x);
        Assert.All(Level.Current.Chunks[0].GetComponentsInChildren<InputTube>(), tube => Assert.Equal(1f, tube.UIFillPercentageLabel.transform.localScale.x));
    }

    [Fact]
    public void CameraYAndLevelDepthAreInverseBetweenTheAnchors() => Isolated.Run(nameof(DepthBody));

    static void DepthBody()
    {
        Build().Play("wait 3.5"); // the preview ends at depth 0
        Level level = Level.Current;
        float extent = Camera.main.OrthographicBounds().extents.y;
        // At depth 0 the camera's top edge, its centre plus half the view height, sits on the top
        // anchor; at depth 1 its bottom edge sits on the bottom anchor.
        Assert.Equal(level.TopAnchor.position.y, Camera.main.transform.position.y + extent, 3);
        Assert.Equal(level.BottomAnchor.position.y, level.GetCameraYPositionForLevelDepth(1f) - extent, 3);
        foreach (float depth in new[] { 0f, 0.35f, 1f })
            Assert.Equal(depth, level.GetCameraDepthForYPosition(level.GetCameraYPositionForLevelDepth(depth)), 3);
        float below = level.BottomAnchor.position.y - 50f, above = level.TopAnchor.position.y + 50f;
        // Without a margin, a point far below clamps to depth 1; a margin of 0.2 lets it reach 1.2
        // below and -0.2 above.
        Assert.Equal((1f, 1.2f, -0.2f), (level.GetCameraDepthForYPosition(below), level.GetCameraDepthForYPosition(below, 0.2f), level.GetCameraDepthForYPosition(above, 0.2f)));
    }

    [Fact]
    public void TubeTargetsTruncateAndFillingClamps() => Isolated.Run(nameof(TargetsBody));

    static void TargetsBody()
    {
        Commands commands = Build();
        commands.Play("wait 4.5");
        InputTube gate = Level.Current.GetComponentsInChildren<InputTube>().First(tube => tube.name == "GateTube");
        gate.RelativeTargetFluidsInside = true;
        // With relative targets on, 33 is a percentage of the level's fluid: 33 % of level 1's 120
        // particles is 39.6.
        gate.TargetFluidInside = 33;
        Assert.Equal(39, gate.TargetFluidInsideAbsoluteValue); // 39.6 truncated
        gate.RelativeTargetFluidsInside = false;
        gate.TargetFluidInside = 10;

        var filled = new List<InputTube>();
        GameMessenger.AddEventListener<InputTube>(InputTube.FilledEN, filled.Add);
        // Here 14 particles meet a target of 10: the count clamps at 10, the fill is 1, the label
        // reads 100 %, and FilledEN fires once, for the gate only.
        Assert.Contains("[fluid] 14 particles reach GateTube", commands.Play("fluid GateTube 14\nwait 0.1"));
        Assert.Equal((10, true, 1f, "100%"), (gate.CurrentFluidsInside, gate.IsFilled, gate.Fill01, gate.UIFillPercentageLabel.text));
        Assert.Equal(new[] { gate }, filled);
    }
}
