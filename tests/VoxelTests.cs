/*
 * Exercises digging into a voxel map, the edge-collider outlines rebuilt from the voxels, saving
 * and restoring those voxels, collider generation from a wall mesh, mesh serialization restored on
 * activation, and feature point averaging. Most facts hand the name of a static body to
 * Isolated.Run, while the feature point test runs directly. NewMap gives each body a fresh map.
 * Paths and States then read it back as enabled collider point lists and a flat array of voxel
 * states, so the map can be compared before and after an edit or a reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classes.Impl.Utils;
using Classes.Impl.Voxels;
using Classes.Impl.Voxels.Core;
using Obi;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

/// <summary>Voxel editing, the outline colliders built from it, saving; wall meshes' edge colliders and feature points.</summary>
public class VoxelTests
{
    /// <summary>
    /// Dig radius in map units shared by all the map tests. Each voxel is 0.1 units here, so R
    /// spans three voxels.
    /// </summary>
    const float R = 0.3f;

    // 2 x 1 units in two grids of 10 x 10 voxels, full of sand.
    static VoxelMap NewMap()
    {
        VoxelMap map = new GameObject("Map").AddComponent<VoxelMap>();
        map.Width = 2f;
        map.Height = 1f;
        map.ChunkResolutionX = 2;
        map.ChunkResolutionY = 1;
        map.VoxelResolutionX = map.VoxelResolutionY = 10;
        // Initialize runs after the sizes are set. SaveBody calls it again to refill every voxel
        // before restoring.
        map.Initialize(null, 0, 0);
        return map;
    }

    /// <summary>
    /// Only enabled colliders count, so a grid whose collider objects exist but are switched off
    /// reports no paths.
    /// </summary>
    static List<Vector2[]> Paths(VoxelGrid grid) =>
        grid.GetComponentsInChildren<EdgeCollider2D>().Where(c => c.enabled).Select(c => c.points).ToList();

    /// <summary>
    /// States are flattened chunk by chunk in a fixed order, so two snapshots can be compared
    /// element by element.
    /// </summary>
    static bool[] States(VoxelMap map) => map.chunks.SelectMany(g => g.voxels).Select(v => v.state).ToArray();

    /// <summary>
    /// The 1e-4 tolerance absorbs float error in outline points that are placed on the stencil's
    /// edge.
    /// </summary>
    static void AssertNear(float expected, float actual) => Assert.InRange(actual, expected - 1e-4f, expected + 1e-4f);

    [Fact]
    public void DiggingEmptiesTheStencilAndOutlinesTheHole() => Isolated.Run(nameof(DigBody));

    static void DigBody()
    {
        var centre = new Vector2(-0.5f, 0f); // inside grid 0
        // Euclidean distance for the circle and the larger of the two axis distances for the
        // square. A voxel at offset (0.2, 0.25) is 0.32 from the centre, so it stays filled under
        // the circle, but its square measure is 0.25, so the square empties it.
        var shapes = new Func<Vector2, float>[] { d => d.magnitude, d => Mathf.Max(Mathf.Abs(d.x), Mathf.Abs(d.y)) };
        for (int stencil = 0; stencil < 2; stencil++) // 0 circle (touches), 1 square (explosions)
        {
            VoxelMap map = NewMap();
            Assert.Empty(Paths(map.chunks[0]));
            Assert.True(map.EditVoxels(centre, R, 0, stencil, true, 0f));
            // Repeating the same edit must report false, which shows the return value tells
            // whether any voxel changed.
            Assert.False(map.EditVoxels(centre, R, 0, stencil, true, 0f));
            // Walks the whole map in global voxel coordinates, so voxels in grid 1 are also
            // checked to be still full.
            for (int x = 0; x < map.VoxelCountX; x++)
                for (int y = 0; y < map.VoxelCountY; y++)
                    Assert.Equal(shapes[stencil](map.GetVoxel(x, y).position - centre) > R, map.GetVoxel(x, y).state);

            Vector2[] path = Assert.Single(Paths(map.chunks[0]));
            Assert.True(path[0] == path[path.Length - 1], "closed");
            // Each angle step is wrapped into [-π, π] by IEEERemainder, so crossing the atan2 cut
            // adds no spurious 2π. For example, going from 3.1 to -3.1 gives a raw step of -6.2
            // but a wrapped step of about 0.08. The direction of travel is not fixed, hence the
            // absolute value.
            double turn = 0;
            for (int i = 1; i < path.Length; i++)
            {
                AssertNear(R, shapes[stencil](path[i] - centre));
                double step = Math.Atan2(path[i].y - centre.y, path[i].x - centre.x) - Math.Atan2(path[i - 1].y - centre.y, path[i - 1].x - centre.x);
                turn += Math.IEEERemainder(step, 2 * Math.PI);
            }
            AssertNear((float)(2 * Math.PI), (float)Math.Abs(turn)); // once around the hole
            Assert.Empty(Paths(map.chunks[1]));
        }
    }

    [Fact]
    public void HoleAcrossTwoGridsHasNoSeam() => Isolated.Run(nameof(SeamBody));

    static void SeamBody()
    {
        VoxelMap map = NewMap();
        map.EditVoxels(Vector2.zero, R, 0, 0, true, 0f); // on the border of the two grids
        Vector2[] left = Assert.Single(Paths(map.chunks[0])), right = Assert.Single(Paths(map.chunks[1]));
        // The left path ends where the right one starts and the reverse, so the two halves close
        // into one loop across the border at x = 0.
        Assert.True(left[left.Length - 1] == right[0] && right[right.Length - 1] == left[0], "the two paths meet");
        foreach (Vector2 p in left.Concat(right))
            AssertNear(R, p.magnitude);
    }

    [Fact]
    public void SavedVoxelsRestoreTheMap() => Isolated.Run(nameof(SaveBody));

    static void SaveBody()
    {
        VoxelMap map = NewMap();
        // The controller sits on the map's own object, and its digging and save calls act on this
        // map.
        var controller = map.gameObject.AddComponent<VoxelMapController>();
        Assert.True(controller.PerformDigging(Vector2.zero, R));
        bool[] dug = States(map);
        // The outline is captured before saving, so the restore must rebuild identical colliders
        // from the voxels alone.
        List<Vector2[]> outline = map.chunks.SelectMany(Paths).ToList();
        controller.SaveSerializedData();

        map.Initialize(null, 0, 0);
        Assert.DoesNotContain(false, States(map));
        controller.InitializeVoxelMapWithSerializedData();
        Assert.Equal(dug, States(map));
        Assert.Equal(outline, map.chunks.SelectMany(Paths));
    }

    [Fact]
    public void WallMeshOutlinesBecomeEdgeCollidersAndSavedMeshesRestoreIntoEmptyFilters() => Isolated.Run(nameof(MeshBody));

    static void MeshBody()
    {
        // An outline P0-P1-P2 plus a separate edge P3-P4 on the outline plane (z 0); the other corners lie behind it.
        var mesh = new Mesh
        {
            vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 1), new Vector3(3, 0, 0), new Vector3(4, 0, 0) },
            triangles = new[] { 0, 1, 3, 1, 2, 4, 5, 6, 3 }
        };
        // Of the mesh's edges, only those with both ends on z 0 are expected to become colliders:
        // 0-1, 1-2 and 5-6 join into the two chains checked below.
        var target = new GameObject("Wall", typeof(MeshFilter), typeof(EdgeCollider2D));
        target.GetComponent<MeshFilter>().sharedMesh = mesh;
        EdgeCollider2DGeneratorFromMeshRenderer.CreateEdgeColliders2DForGameObject(target);
        Engine.Step();
        EdgeCollider2D[] edges = target.GetComponents<EdgeCollider2D>();
        // Comparing ToString output at two decimals ignores float noise while still fixing the
        // order of the colliders and of their points.
        Assert.Equal(new[] { "(0.00, 0.00) (1.00, 0.00) (1.00, 1.00)", "(3.00, 0.00) (4.00, 0.00)" }, edges.Select(e => string.Join(" ", e.points)));
        // Each edge collider is paired, in the same order, with an ObiCollider2D that wraps it.
        Assert.Equal(edges, target.GetComponents<ObiCollider2D>().Select(o => o.SourceCollider));

        var holder = new GameObject("Holder");
        // The holder starts inactive so that Awake waits until the restore targets and the saved
        // data are set.
        holder.SetActive(false);
        MeshFilter empty = new GameObject("Empty").AddComponent<MeshFilter>(), full = new GameObject("Full").AddComponent<MeshFilter>();
        Mesh own = full.sharedMesh = new Mesh();
        var serialization = holder.AddComponent<MeshSerialization>();
        serialization.RestoreTargets = new List<MeshFilter> { empty, full };
        serialization.SerializeMeshData(mesh);
        holder.SetActive(true); // Awake restores
        Assert.Equal(mesh.vertices, empty.sharedMesh.vertices);
        // The filter that already had a mesh keeps its own instance; only the empty filter
        // receives the saved one.
        Assert.Same(own, full.sharedMesh);
    }

    [Fact]
    public void FeaturePointsAverageOnlyThoseThatExist()
    {
        FeaturePoint point(float x, bool exists) => new FeaturePoint { position = new Vector2(x, x), exists = exists };
        // Only the existing points count: (0,0) and (2,2) average to (1,1), and (9,9) is ignored.
        FeaturePoint average = FeaturePoint.Average(point(0f, true), point(2f, true), point(9f, false));
        Assert.Equal((true, new Vector2(1f, 1f)), (average.exists, average.position));
        // With no existing input the result does not exist either, and Average also accepts four
        // points.
        Assert.False(FeaturePoint.Average(point(1f, false), point(2f, false), point(3f, false), point(4f, false)).exists);
    }
}
