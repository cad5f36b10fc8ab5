using System.Collections.Generic;
using UnityEngine;

namespace Classes.Impl.Voxels.Core {
	/// <summary>
	/// The outline of one VoxelGrid's sand, extruded into depth: per outline segment a quad from the outline
	/// (z OutlineVertexZPosition, the surface's plane) back to z Depth, facing the empty side. Of its two
	/// triangles only the first has a side with both ends on the outline, running against the segment, so
	/// VoxelGridCollision chains those sides into closed loops around holes and open paths ending at the
	/// grid's border.
	/// </summary>
	public class VoxelGridWall : MonoBehaviour {
		public const float OutlineVertexZPosition = 0f;
		public const float Depth = 0.5f;

		Mesh mesh;
		readonly List<Vector2> starts = new List<Vector2>();
		readonly List<Vector2> ends = new List<Vector2>();

		public void Initialize (Material material) {
			mesh = new Mesh();
			mesh.name = "VoxelGridWall";
			GetComponent<MeshFilter>().sharedMesh = mesh;
			GetComponent<MeshRenderer>().sharedMaterial = material;
		}

		public void Clear () {
			starts.Clear();
			ends.Clear();
		}

		/// <summary>An outline segment from p to q with the sand on its right.</summary>
		public void AddSegment (Vector2 p, Vector2 q) {
			starts.Add(p);
			ends.Add(q);
		}

		/// <summary>
		/// Writes the segments path by path (open paths first, then loops), each segment after the one it
		/// continues, so the collision builder links a whole path in one pass.
		/// </summary>
		public void Apply () {
			var byStart = new Dictionary<(float, float), int>();
			var endPoints = new HashSet<(float, float)>();
			for (int i = 0; i < starts.Count; i++) {
				byStart[(starts[i].x, starts[i].y)] = i;
				endPoints.Add((ends[i].x, ends[i].y));
			}
			var vertices = new List<Vector3>();
			var triangles = new List<int>();
			bool[] written = new bool[starts.Count];
			for (int pass = 0; pass < 2; pass++) {
				for (int i = 0; i < starts.Count; i++) {
					if (written[i] || (pass == 0 && endPoints.Contains((starts[i].x, starts[i].y)))) continue;
					for (int s = i; s >= 0 && !written[s]; s = byStart.TryGetValue((ends[s].x, ends[s].y), out int next) ? next : -1) {
						written[s] = true;
						int v = vertices.Count;
						vertices.Add(new Vector3(starts[s].x, starts[s].y, OutlineVertexZPosition));
						vertices.Add(new Vector3(ends[s].x, ends[s].y, OutlineVertexZPosition));
						vertices.Add(new Vector3(starts[s].x, starts[s].y, Depth));
						vertices.Add(new Vector3(ends[s].x, ends[s].y, Depth));
						triangles.AddRange(new[] { v + 1, v, v + 2, v + 1, v + 2, v + 3 });
					}
				}
			}
			mesh.Clear();
			mesh.vertices = vertices.ToArray();
			mesh.triangles = triangles.ToArray();
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
		}
	}
}
