using System;
using System.Collections.Generic;
using System.Linq;
using Classes.Impl.Voxels;
using Classes.Impl.Voxels.Core;
using UnityEngine;
using Xunit;

/// <summary>Voxel editing, the outline colliders built from it, saving and X-flipping.</summary>
public class VoxelTests
{
    const float R = 0.3f;

    // 2 x 1 units in two grids of 10 x 10 voxels, full of sand.
    static VoxelMap NewMap(Transform parent = null, bool flipped = false)
    {
        VoxelMap map = new GameObject("Map").AddComponent<VoxelMap>();
        map.transform.SetParent(parent, false);
        map.Width = 2f;
        map.Height = 1f;
        map.ChunkResolutionX = 2;
        map.ChunkResolutionY = 1;
        map.VoxelResolutionX = map.VoxelResolutionY = 10;
        map.IsFlipped = flipped;
        map.Initialize(null, 0, 0);
        return map;
    }

    static List<Vector2[]> Paths(VoxelGrid grid) =>
        grid.GetComponentsInChildren<EdgeCollider2D>().Where(c => c.enabled).Select(c => c.points).ToList();

    static bool[] States(VoxelMap map) => map.chunks.SelectMany(g => g.voxels).Select(v => v.state).ToArray();

    static void AssertNear(float expected, float actual) => Assert.InRange(actual, expected - 1e-4f, expected + 1e-4f);

    [Fact]
    public void DiggingEmptiesTheStencilAndOutlinesTheHole() => Isolated.Run(nameof(DigBody));

    static void DigBody()
    {
        var centre = new Vector2(-0.5f, 0f); // inside grid 0
        var shapes = new Func<Vector2, float>[] { d => d.magnitude, d => Mathf.Max(Mathf.Abs(d.x), Mathf.Abs(d.y)) };
        for (int stencil = 0; stencil < 2; stencil++) // 0 circle (touches), 1 square (explosions)
        {
            VoxelMap map = NewMap();
            Assert.Empty(Paths(map.chunks[0]));
            Assert.True(map.EditVoxels(centre, R, 0, stencil, true, 0f));
            Assert.False(map.EditVoxels(centre, R, 0, stencil, true, 0f));
            for (int x = 0; x < map.VoxelCountX; x++)
                for (int y = 0; y < map.VoxelCountY; y++)
                    Assert.Equal(shapes[stencil](map.GetVoxel(x, y).position - centre) > R, map.GetVoxel(x, y).state);

            Vector2[] path = Assert.Single(Paths(map.chunks[0]));
            Assert.True(path[0] == path[path.Length - 1], "closed");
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
        Assert.True(left[left.Length - 1] == right[0] && right[right.Length - 1] == left[0], "the two paths meet");
        foreach (Vector2 p in left.Concat(right))
            AssertNear(R, p.magnitude);
    }

    [Fact]
    public void SavedVoxelsRestoreTheMap() => Isolated.Run(nameof(SaveBody));

    static void SaveBody()
    {
        VoxelMap map = NewMap();
        var controller = map.gameObject.AddComponent<VoxelMapController>();
        Assert.True(controller.PerformDigging(Vector2.zero, R));
        bool[] dug = States(map);
        List<Vector2[]> outline = map.chunks.SelectMany(Paths).ToList();
        controller.SaveSerializedData();

        map.Initialize(null, 0, 0);
        Assert.DoesNotContain(false, States(map));
        controller.InitializeVoxelMapWithSerializedData();
        Assert.Equal(dug, States(map));
        Assert.Equal(outline, map.chunks.SelectMany(Paths));
    }

    [Fact]
    public void FlippedMapMirrorsItsColliders() => Isolated.Run(nameof(FlipBody));

    static void FlipBody()
    {
        var centre = new Vector2(-0.5f, 0f);
        VoxelMap plain = NewMap();
        plain.EditVoxels(centre, R, 0, 0, true, 0f);
        Vector2[] mirrored = Assert.Single(Paths(plain.chunks[0])).Reverse().Select(p => new Vector2(-p.x, p.y)).ToArray();

        Transform chunk = new GameObject("Mirrored chunk").transform;
        chunk.localScale = new Vector3(-1f, 1f, 1f);
        VoxelMap before = NewMap(chunk, true); // flipped before its grids are built
        VoxelMap after = NewMap(chunk);        // flipped afterwards, as Chunk does
        after.IsFlipped = true;
        foreach (VoxelGridCollision collision in after.GetComponentsInChildren<VoxelGridCollision>(true))
            collision.FlipGameObjectAndCollisionPoints();
        foreach (VoxelMap map in new[] { before, after })
        {
            map.EditVoxels(centre, R, 0, 0, true, 0f);
            Vector2[] path = Assert.Single(Paths(map.chunks[0]));
            Assert.Equal(mirrored, path);
            // In the world the collider runs around the hole where the mirrored chunk shows it.
            Transform holder = map.chunks[0].GetComponentInChildren<EdgeCollider2D>().transform;
            Vector3 hole = map.transform.TransformPoint(centre);
            foreach (Vector2 p in path)
                AssertNear(R, Vector2.Distance(holder.TransformPoint(p), hole));
        }
    }
}
