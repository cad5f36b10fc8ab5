/*
 * Exercises play inside a level: digging sand by touch, the camera following depth and culling
 * chunks, and tubes, gems, bombs, gates, valves and moving items. Bodies find items in the current
 * level by name, snapshot the sand of each voxel map before and after, and push time and input
 * through command scripts. Whole runs are checked through their printed log.
 */
using System.Collections.Generic;
using System.Linq;
using Classes.Core;
using Classes.Impl.Levels;
using Classes.Impl.Levels.Chunks.Environment;
using Classes.Impl.Levels.Chunks.Environment.Motion;
using Classes.Impl.Levels.Chunks.Environment.TubeSystem;
using Classes.Impl.Missions;
using Classes.Impl.Voxels;
using Classes.Impl.Voxels.Core;
using DG.Tweening;
using Example;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using static JobScene;

/// <summary>Jobs J10-J18 (play) through the start's scene.</summary>
public class PlayJobTests
{
    /// <summary>
    /// Returns the first component of type T with the given name among the current level's active
    /// children; First throws when none matches.
    /// </summary>
    static T Item<T>(string name) where T : Component =>
        Level.Current.GetComponentsInChildren<T>().First(item => item.name == name);

    /// <summary>
    /// The solid state of every voxel in the map, chunk by chunk, flattened so two snapshots
    /// compare element by element.
    /// </summary>
    static bool[] Voxels(VoxelMap map) => map.chunks.SelectMany(grid => grid.voxels).Select(voxel => voxel.state).ToArray();

    // The sand of the map within radius of the world point.
    static bool[] VoxelsNear(VoxelMap map, Vector3 world, float radius)
    {
        // Distances are taken in the map's local space, so the radius is in local units.
        Vector2 local = map.transform.InverseTransformPoint(world);
        var states = new List<bool>();
        for (int x = 0; x < map.VoxelCountX; x++)
            for (int y = 0; y < map.VoxelCountY; y++)
                if (Vector2.Distance(map.VoxelPosition(x, y), local) <= radius)
                    states.Add(map.GetVoxel(x, y).state);
        return states.ToArray();
    }

    [Fact]
    public void J10_TouchDragDigsOnlyOnceTheLevelIsActive() => Isolated.Run(nameof(DigBody));

    static void DigBody()
    {
        Commands commands = Build();
        commands.Play("wait 1");
        VoxelMap[] maps = Level.Current.Chunks.Select(chunk => chunk.VoxelMapController.VoxelMap).ToArray();
        bool[] full = maps.SelectMany(Voxels).ToArray();
        commands.Play("touch 540 1400\ntouch 540 1300\nrelease");
        Assert.Equal(full, maps.SelectMany(Voxels)); // not during the preview

        commands.Play("wait 2\ntouch 540 1400");
        VoxelMapDiggingController digging = VoxelMapDiggingController.Instance;
        // Once the level is active, a touch starts the digging particles and shakes the camera off
        // its local x of 0.
        Assert.True(digging.IsDiggingFXActive && digging.DiggingParticleFx.isPlaying);
        Assert.NotEqual(0f, Camera.main.transform.localPosition.x); // shake
        Assert.Contains("[audio] Stop DiggingSfx", commands.Play("background\nforeground")); // the app leaves mid-dig
        commands.Play("touch 540 1300\nrelease");
        Assert.False(digging.IsDiggingFXActive);
        // Releasing stops the effect and settles the camera back to 0.
        Assert.Equal(0f, Camera.main.transform.localPosition.x);
        // The gap between the two touches (0.56 units, holes of 0.2) is dug as well.
        Vector3 from = Camera.main.ScreenToWorldPoint(new Vector3(540f, 1400f, 0f)), to = Camera.main.ScreenToWorldPoint(new Vector3(540f, 1300f, 0f));
        // Eleven points along the stroke, one every tenth of the way, must have no sand left
        // within 0.15.
        for (float t = 0f; t <= 1f; t += 0.1f)
            Assert.DoesNotContain(true, VoxelsNear(maps[0], Vector3.Lerp(from, to, t), 0.15f));

        // A snapped dig is centred on the nearest voxel, so the 3 x 3 voxels around that one go.
        VoxelMap map = maps[0];
        Vector2 step = map.VoxelPosition(1, 1) - map.VoxelPosition(0, 0);
        // Before the dig the whole area is sand. The dig point is a third of a step off voxel
        // (5,5), and snapping moves the centre onto that voxel, so voxels 4 to 6 on both axes are
        // cleared.
        Assert.DoesNotContain(false, VoxelsNear(map, map.transform.TransformPoint(map.VoxelPosition(5, 5)), 1.5f * step.x));
        digging.PerformDigging(map.transform.TransformPoint(map.VoxelPosition(5, 5) + step / 3f), 1.5f * step.x, 0, snapToGrid: true);
        for (int x = 4; x <= 6; x++)
            for (int y = 4; y <= 6; y++)
                Assert.False(map.GetVoxel(x, y).state);

        // A destroyed controller hears no more touches.
        Object.Destroy(digging.gameObject);
        bool[] left = maps.SelectMany(Voxels).ToArray();
        // With the controller gone, a new stroke plays no digging sound and leaves the sand
        // unchanged.
        Assert.DoesNotContain("DiggingSfx", commands.Play("wait 0.1\ntouch 540 1000\ntouch 540 900\nrelease"));
        Assert.Equal(left, maps.SelectMany(Voxels));
    }

    [Fact]
    public void J11_CameraFollowsTheFluidScrollsByHandAndCullsFarChunks() => Isolated.Run(nameof(DepthBody));

    static void DepthBody()
    {
        Commands commands = Build(0, new SceneOptions { ChunkSequence = new List<int> { 0, 1, 2, 3 } });
        commands.Play("wait 3");
        Level level = Level.Current;
        Assert.Equal(0f, level.CurrentCameraDepth);
        // At depth 0, only the first two of the four chunks are active; the far ones are culled.
        Assert.Equal(new[] { true, true, false, false }, level.Chunks.Select(chunk => chunk.gameObject.activeSelf));

        commands.Play("wait 1\nfluid EndTube 5\nwait 3"); // the first end tube, at the bottom of the second chunk
        float fluidDepth = level.GetCameraDepthForYPosition(Item<EndTube>("EndTube").transform.position.y);
        // The camera trails the fluid: its depth sits up to 0.02 short of the end tube's depth and
        // never past it.
        Assert.InRange(level.CurrentCameraDepth, fluidDepth - 0.02f, fluidDepth);

        commands.Play("scroll 0\nwait 2"); // the bottom
        // Scrolling to 0 takes the camera to the bottom, and the last chunk is switched back on.
        Assert.InRange(level.CurrentCameraDepth, 0.99f, 1f);
        Assert.True(level.Chunks[3].gameObject.activeSelf);
    }

    [Fact]
    public void J12_InputTubeCountsScoresFiresItsEventAndHides() => Isolated.Run(nameof(InputTubeBody));

    static void InputTubeBody()
    {
        Commands commands = Build(1); // level 2: chunks 1 -2, mission "USE 2 TUBES"
        var exploded = new List<Explosive>();
        GameMessenger.AddEventListener<Explosive>(Explosive.ExplodedEN, exploded.Add);
        commands.Play("wait 4.5\nfluid TntTube 6\nwait 0.1");
        InputTube tube = Item<InputTube>("TntTube");
        // Six of the tube's 10 particles show as 60 %, and the mission counts nothing until the
        // tube is full.
        Assert.Equal("60%", tube.UIFillPercentageLabel.text);
        Assert.Equal(0, MissionsController.Instance.CurrentMission.CurrentAmount);

        commands.Play("fluid TntTube 4\nwait 0.6");
        Assert.Equal("100%", tube.UIFillPercentageLabel.text);
        Assert.Contains(Engine.VisibleTexts(), text => text.Key.EndsWith("ScoreTab/ScoreContext") && text.Value == "+1");
        Assert.Equal(1, ScoreController.Instance.CurrentScore);
        // Filling the tube adds a point, sets off its TNT once and counts one tube toward the
        // mission.
        Assert.Equal(Explosive.ExplosiveType.Tnt, Assert.Single(exploded).Type); // its OnFilledEvent sets off the TNT
        Assert.Equal(1, MissionsController.Instance.CurrentMission.CurrentAmount);
        commands.Play("wait 1");
        // A destroyed Unity object compares equal to null, so this checks that the tube is gone.
        Assert.True(tube == null); // it hides and is destroyed
    }

    [Fact]
    public void J13_EndTubeTargetIsThirtyPercentOfTheFluidLessTheMarkedTubes()
    {
        // Level 1: 120 particles less 10 each for the gate and TNT tubes, 30 % of that.
        string output = Isolated.Start("wait 4.5\nfluid EndTube 29\nwait 0.1\nscreen\nfluid EndTube 1");
        // Here 29 of 30 is 96.7 %, shown truncated as 96 %. The 30th particle fires EndTubeFilled,
        // and the index check places that event after its command.
        InOrder(output, "[fluid] 29 particles reach EndTube", "[screen] EndTube/Label: 96%", "> fluid EndTube 1", "[event] EndTubeFilled EndTube");
        Assert.True(output.IndexOf("EndTubeFilled") > output.IndexOf("> fluid EndTube 1"), output);
    }

    [Fact]
    public void J14_CollectedGemPaysAndStaysCollectedOnRetry()
    {
        string output = Isolated.Start("wait 4\nfluid Gem 5\nclick OnRestartClick\nwait 1.5\nfluid Gem 5");
        // The gem pays 1. After the restart the same gem is no longer active, so the fluid command
        // reports an error instead of collecting it twice.
        InOrder(output, "[event] GemCollected Gem", "[event] VirtualCurrencyAmountChanged 1\n", "> click OnRestartClick",
                "[event] LevelStarted level 1 (chunks 0 1)\n", "error: no active object 'Gem' in the current level");
    }

    [Fact]
    public void J15_WaterBombExplodesOnceAndDigsItsPlace() => Isolated.Run(nameof(BombBody));

    static void BombBody()
    {
        Commands commands = Build();
        var exploded = new List<Explosive>();
        GameMessenger.AddEventListener<Explosive>(Explosive.ExplodedEN, exploded.Add);
        commands.Play("wait 4");
        Explosive bomb = Item<Explosive>("WaterBomb");
        Vector3 place = bomb.transform.position;
        VoxelMap map = Level.Current.Chunks[1].VoxelMapController.VoxelMap;
        // Before the blast, the area around the bomb is all sand.
        Assert.DoesNotContain(false, VoxelsNear(map, place, 0.6f));

        // 8 particles (5 set it off), then 5 more during its 0.5 s delay.
        string output = commands.Play("fluid WaterBomb 8\nwait 0.2\nfluid WaterBomb 5\nwait 0.5");
        // The second batch falls within the delay, yet the bomb explodes only once, destroys
        // itself, plays its sound and clears the sand within 0.6.
        Assert.Same(bomb, Assert.Single(exploded));
        Assert.True(bomb == null);
        Assert.Contains("[audio] PlayOneShot explosion", output);
        Assert.DoesNotContain(true, VoxelsNear(map, place, 0.6f));

        // A bomb set off and then retried within its delay never goes off.
        commands.Play("click OnRestartClick\nwait 3\nfluid WaterBomb 5\nclick OnRestartClick\nwait 1.5");
        // In the retried level, 5 particles set off the new bomb, and the retry within its delay
        // keeps it from exploding, so the list still holds one.
        Assert.Single(exploded);
    }

    [Fact]
    public void J16_GateOpensAndLosesItsCollider() => Isolated.Run(nameof(GateBody));

    static void GateBody()
    {
        Commands commands = Build();
        commands.Play("wait 4");
        Gate gate = Item<Gate>("Gate");
        Assert.True(gate.IsClosed);
        // The collider's width matches the anchor distance of 2.
        Assert.Equal(2f, gate.GetComponentInChildren<BoxCollider2D>().size.x, 3); // from anchor to anchor
        commands.Play("fluid GateTube 10");
        // Ten particles in the gate tube open the gate at once and strip every 2D collider from
        // it; its line is hidden 0.6 s later.
        Assert.False(gate.IsClosed);
        Assert.Empty(gate.GetComponentsInChildren<Collider2D>());
        commands.Play("wait 0.6");
        Assert.False(gate.LineRenderer.gameObject.activeSelf);
    }

    [Fact]
    public void J17_TurningTheValveWheelMovesItsSliderOnceTheLevelIsActive()
    {
        // 0.005 a degree from 0.5, up to 1.5; a turn during the preview does not count.
        string output = Isolated.Start("wait 1\nturn Wheel 30\nwait 3\nturn Wheel 30\nturn Wheel 400");
        // The first turn falls in the preview and leaves 0.50. Thirty degrees later give 0.5 + 30
        // × 0.005 = 0.65, and 400 more would reach 2.65 but stop at 1.5.
        InOrder(output, "[valve] Slider at 0.50", "[valve] Slider at 0.65", "[valve] Slider at 1.50");
    }

    [Fact]
    public void J18_MovingItemsLoopAndStopOnCompletion() => Isolated.Run(nameof(MotionBody));

    static void MotionBody()
    {
        Commands commands = Build();
        commands.Play("wait 4.5");
        Transform mover = Item<Transform>("Mover"), rotor = Item<Transform>("Rotor");
        var xs = new List<float>();
        var angles = new HashSet<float>();
        for (int i = 0; i < 16; i++) // a 4 s loop: 1 unit there and back
        {
            commands.Play("wait 0.25");
            xs.Add(mover.position.x);
            angles.Add(rotor.eulerAngles.z);
        }
        // Sixteen samples 0.25 s apart cover one 4 s loop; the mover spans close to 1 unit and the
        // rotor never repeats an angle.
        Assert.InRange(xs.Max() - xs.Min(), 0.85f, 1.0001f);
        Assert.Equal(16, angles.Count);

        // A whole turn a loop spins on as well.
        var rotation = rotor.GetComponent<LevelItemRotation>();
        rotation.Tween.Kill();
        rotation.RotationMultiplier = 2;
        // After killing the tween and doubling the multiplier, starting the motion again must
        // still turn the rotor.
        rotation.StartMotion();
        float before = rotor.eulerAngles.z;
        commands.Play("wait 0.25");
        Assert.NotEqual(before, rotor.eulerAngles.z);

        commands.Play("fluid EndTube 30");
        (float x, float angle) = (mover.position.x, rotor.eulerAngles.z);
        commands.Play("wait 1");
        // Thirty particles fill the end tube and complete the level; a second later, neither item
        // has moved.
        Assert.Equal((x, angle), (mover.position.x, rotor.eulerAngles.z));
    }
}
