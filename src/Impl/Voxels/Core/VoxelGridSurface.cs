using System.Collections.Generic;
using UnityEngine;

namespace Classes.Impl.Voxels.Core {
	/// <summary>
	/// The filled (sand) part of one VoxelGrid, in the map's local space (z 0, facing the camera).
	/// </summary>
	public class VoxelGridSurface : MonoBehaviour {
		VoxelMap map;
		Mesh mesh;

		public void Initialize (VoxelMap map) {
			this.map = map;
			mesh = new Mesh();
			mesh.name = "VoxelGridSurface";
			GetComponent<MeshFilter>().sharedMesh = mesh;
			GetComponent<MeshRenderer>().sharedMaterial = map.SurfaceMaterial;
		}

		public void Apply (List<Vector3> vertices, List<int> triangles) {
			mesh.Clear();
			mesh.vertices = vertices.ToArray();
			mesh.triangles = triangles.ToArray();
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			UpdateUVs();
		}

		/// <summary>
		/// UVs span the map's rectangle (0..1 on each axis). A flipped map mirrors them on X, so under its
		/// mirrored chunk the texture still reads the right way round.
		/// </summary>
		public void UpdateUVs () {
			Vector3[] vertices = mesh.vertices;
			Vector2[] uv = new Vector2[vertices.Length];
			float sign = map.IsFlipped ? -1f : 1f;
			for (int i = 0; i < vertices.Length; i++) {
				uv[i] = new Vector2(0.5f + sign * vertices[i].x / map.Width, 0.5f + vertices[i].y / map.Height);
			}
			mesh.uv = uv;
		}
	}
}
