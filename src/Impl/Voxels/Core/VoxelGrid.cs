using System.Collections.Generic;
using UnityEngine;
using Classes.Core.Utils.Voxels;

namespace Classes.Impl.Voxels.Core {
	/// <summary>
	/// One block of a VoxelMap's voxels. Each voxel opens a cell towards its right and upper neighbours; the
	/// cells are meshed by marching squares into the surface (filled part) and the wall (outline). Cells on
	/// the top and right border reach into the next grids through copies in dummyX (right), dummyY (up) and
	/// dummyT (diagonal), so a hole across two grids has no seam. Meshes are in the map's local space.
	/// </summary>
	public class VoxelGrid : MonoBehaviour {
		public VoxelMap Map;
		public Voxel[] voxels;
		public Voxel dummyX, dummyY, dummyT;

		int originX, originY;
		bool isDirty;
		VoxelGridSurface surface;
		VoxelGridWall wall;
		VoxelGridCollision collision;
		readonly List<Vector3> surfaceVertices = new List<Vector3>();
		readonly List<int> surfaceTriangles = new List<int>();
		readonly Vector2[] polygon = new Vector2[8];
		readonly bool[] isCrossing = new bool[8];
		int polygonSize;

		/// <summary>
		/// originX/originY: lattice coordinates of the first voxel; data (may be null): saved voxels, this
		/// grid's from dataIndex on. The grid starts dirty.
		/// </summary>
		public void Initialize (VoxelMap map, int originX, int originY, List<Voxel> data, int dataIndex) {
			Map = map;
			this.originX = originX;
			this.originY = originY;
			int resolutionX = map.VoxelResolutionX;
			voxels = new Voxel[resolutionX * map.VoxelResolutionY];
			for (int i = 0; i < voxels.Length; i++) {
				voxels[i] = Restore(map.VoxelPosition(originX + i % resolutionX, originY + i / resolutionX), data, dataIndex + i);
			}
			dummyX = Restore(Vector2.zero, data, dataIndex + voxels.Length);
			dummyY = Restore(Vector2.zero, data, dataIndex + voxels.Length + 1);
			dummyT = Restore(Vector2.zero, data, dataIndex + voxels.Length + 2);

			surface = AddPart<VoxelGridSurface>("Surface");
			surface.Initialize(map);
			wall = AddPart<VoxelGridWall>("Wall");
			wall.Initialize(map.WallMaterial);
			GameObject holder = new GameObject("Collision");
			holder.transform.SetParent(transform, false);
			collision = holder.AddComponent<VoxelGridCollision>();
			collision.Initialize(this);
			if (map.IsFlipped) {
				// The points of a flipped map are mirrored on the collision object, so its scale is mirrored too
				// (as VoxelGridCollision.FlipGameObjectAndCollisionPoints does for grids built before the flip).
				Vector3 scale = holder.transform.localScale;
				scale.x = -Mathf.Abs(scale.x);
				holder.transform.localScale = scale;
			}
			isDirty = true;
		}

		static Voxel Restore (Vector2 position, List<Voxel> data, int index) {
			Voxel voxel = new Voxel(position);
			if (data != null) {
				voxel.CopyFrom(data[index]);
				voxel.position = position;
			}
			return voxel;
		}

		T AddPart<T> (string partName) where T : Component {
			GameObject part = new GameObject(partName, typeof(MeshFilter), typeof(MeshRenderer), typeof(T));
			part.transform.SetParent(transform, false);
			return part.GetComponent<T>();
		}

		public void SetDirty () {
			isDirty = true;
		}

		/// <summary>Rebuilds the surface, the wall and the collision when a change touched this grid.</summary>
		public void RefreshIfDirty () {
			if (!isDirty) return;
			isDirty = false;
			surfaceVertices.Clear();
			surfaceTriangles.Clear();
			wall.Clear();
			int resolutionX = Map.VoxelResolutionX, resolutionY = Map.VoxelResolutionY;
			for (int y = 0; y < resolutionY && originY + y + 1 < Map.VoxelCountY; y++) {
				for (int x = 0; x < resolutionX && originX + x + 1 < Map.VoxelCountX; x++) {
					bool right = x + 1 < resolutionX, up = y + 1 < resolutionY;
					int i = y * resolutionX + x;
					TriangulateCell(voxels[i],
						right ? voxels[i + 1] : Neighbour(dummyX, x + 1, y),
						up ? voxels[i + resolutionX] : Neighbour(dummyY, x, y + 1),
						right && up ? voxels[i + resolutionX + 1] : Neighbour(dummyT, x + 1, y + 1));
				}
			}
			surface.Apply(surfaceVertices, surfaceTriangles);
			wall.Apply();
			collision.UpdateCollision();
		}

		Voxel Neighbour (Voxel dummy, int x, int y) {
			dummy.CopyFrom(Map.GetVoxel(originX + x, originY + y));
			return dummy;
		}

		/// <summary>
		/// a bottom left, b bottom right, c top left, d top right. Walks the cell clockwise (a, c, d, b) and keeps
		/// each filled corner and each edge crossing: that polygon is the filled part (convex, so a fan), and
		/// two crossings in a row bound an empty corner, i.e. they are an outline segment with sand on its right.
		/// </summary>
		void TriangulateCell (Voxel a, Voxel b, Voxel c, Voxel d) {
			polygonSize = 0;
			AddCorner(a);
			AddCrossing(a.state != c.state, new Vector2(a.position.x, a.yEdge));
			AddCorner(c);
			AddCrossing(c.state != d.state, new Vector2(c.xEdge, c.position.y));
			AddCorner(d);
			AddCrossing(d.state != b.state, new Vector2(b.position.x, b.yEdge));
			AddCorner(b);
			AddCrossing(b.state != a.state, new Vector2(a.xEdge, a.position.y));
			if (polygonSize < 3) return;

			int first = surfaceVertices.Count;
			for (int i = 0; i < polygonSize; i++) {
				surfaceVertices.Add(polygon[i]);
				if (i < 2) continue;
				surfaceTriangles.Add(first);
				surfaceTriangles.Add(first + i - 1);
				surfaceTriangles.Add(first + i);
			}
			for (int i = 0; i < polygonSize; i++) {
				int next = (i + 1) % polygonSize;
				if (isCrossing[i] && isCrossing[next]) wall.AddSegment(polygon[i], polygon[next]);
			}
		}

		void AddCorner (Voxel voxel) {
			if (!voxel.state) return;
			polygon[polygonSize] = voxel.position;
			isCrossing[polygonSize++] = false;
		}

		void AddCrossing (bool exists, Vector2 point) {
			if (!exists) return;
			polygon[polygonSize] = point;
			isCrossing[polygonSize++] = true;
		}
	}
}
