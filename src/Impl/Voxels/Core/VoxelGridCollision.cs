/*
 * Turns the wall mesh of a voxel grid into 2D edge colliders. Initialize must run first: it stores
 * the grid, its VoxelGridWall child and map, moves this object under the wall and creates an empty
 * pool. Each rebuild passes the mesh through three steps: picking the triangle sides that lie at
 * the outline depth, chaining them into connected paths, and writing each path into a pooled
 * EdgeCollider2D on this object. An ObiCollider2D can be attached to each pooled collider, and
 * pool entries left over are disabled rather than removed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Classes.Impl.Levels;
using Classes.Core.Utils.Extensions;
using System;
using Obi;
using Array = System.Array;

namespace Classes.Impl.Voxels.Core {
	public class VoxelGridCollision : MonoBehaviour 
	{
		#region StepStats
		/// <summary>
		/// Sums the point counts of every EdgeCollider2D under the levels controller; passing true
		/// includes colliders on inactive objects.
		/// </summary>
		public static int CalculateTotalCollisionPoints ()
		{
			EdgeCollider2D[] edgeColliders2D = LevelsController.Instance.GetComponentsInChildren<EdgeCollider2D> (true);
			int totalCollisionPoints = 0;
			foreach (EdgeCollider2D e in edgeColliders2D) {
				totalCollisionPoints += e.pointCount;
			}

			return totalCollisionPoints;
		}
		#endregion StepStats
		#region VoxelGrid References
		public VoxelMap Map { get; private set; }
		public VoxelGrid Grid { get; private set; }
		public VoxelGridWall GridWall { get; private set; }
		#endregion VoxelGrid References
		#region Fields

		public GameObject CollisionHolderObject
		{
			get
			{
				return gameObject;
			}
		}

		#endregion Fields
		#region Initialization
		/// <summary>
		/// Outside play mode this returns before anything is set, so Grid, GridWall, Map and
		/// PoolObjects stay null there. It expects a VoxelGridWall somewhere under the grid.
		/// </summary>
		public void Initialize(VoxelGrid grid)
		{
			if (!Application.isPlaying) return;
			Grid = grid;
			GridWall = Grid.GetComponentInChildren<VoxelGridWall> ();
			Map = Grid.Map;
			transform.parent = GridWall.transform;

			InitializeCollisionPool();
		}
		#endregion Initialization

		/// <summary>
		/// Rebuilds the colliders in play mode with the default of adding Obi colliders.
		/// </summary>
		public void UpdateCollision()
		{
			if (!Application.isPlaying) return;
			CreateEdgeColliders2DForGameObject ();
		}

		#region Pooling
		public List<VoxelGridCollisionPoolObject> PoolObjects { get; private set; }
		/// <summary>
		/// Pool slots are requested with consecutive indices from zero, so a new object appended
		/// here lands at index i. For example, with two entries, i = 2 adds and returns the third.
		/// </summary>
		public VoxelGridCollisionPoolObject GetCollisionPoolObject(int i)
		{
			if (i < PoolObjects.Count) return PoolObjects[i];
			VoxelGridCollisionPoolObject newObject = VoxelGridCollisionPoolObject.CreateInstanceWithEdgeCollider(CollisionHolderObject);
			PoolObjects.Add(newObject);
			return newObject;
		}

		/// <summary>
		/// Entries past the last used path are only disabled, so a later rebuild can enable and
		/// reuse them.
		/// </summary>
		public void DisableUnusedColliders(int startIndex)
        {
			if (startIndex >= PoolObjects.Count)
				return;

			for (int i = startIndex; i < PoolObjects.Count; i++)
            {
				PoolObjects[i].IsActive = false;
            }
        }

		void InitializeCollisionPool()
        {
			PoolObjects = new List<VoxelGridCollisionPoolObject>();
        }
		
		public void FlipGameObjectAndCollisionPoints()
        {
			// Sets x scale to minus its absolute value, so repeated calls keep it negative instead
			// of toggling.
			transform.SetScaleX(-Mathf.Abs(transform.GetScaleX()));
			FlipCollisionPoints();
		}

		public void FlipCollisionPoints()
        {
			// Only active colliders are mirrored. Inactive ones keep their old points until
			// ApplyPathsToEdgeColliders rewrites them.
			foreach (VoxelGridCollisionPoolObject poolObject in PoolObjects)
            {
				if (!poolObject.IsActive) continue;
				poolObject.EdgeCollider2D.points = FlipCollisionPoints(poolObject.EdgeCollider2D.points);
				if (poolObject.ObiCollider2D != null)
					poolObject.ObiCollider2D.SourceCollider = poolObject.EdgeCollider2D;
			}
        }
		/// <summary>
		/// Works in place and returns the same array. Mirroring x reverses the direction of travel,
		/// so the order is reversed to keep it. For example, [(1,0),(2,1)] becomes [(-2,1),(-1,0)].
		/// </summary>
		public Vector2[] FlipCollisionPoints(Vector2[] source)
        {
			for (int i = 0; i < source.Length; i++)
            {
				source[i].x *= -1;
            }
			Array.Reverse(source);
			return source;
        }


		#endregion Pooling

		#region Edge Collider Handling
		public void CreateEdgeColliders2DForGameObject (bool addObiColliders = true) {
			List<Edge2D> edges = BuildEdgesFromMesh();
			List<Vector2[]> paths = BuildColliderPaths(edges);
			ApplyPathsToEdgeColliders(paths, addObiColliders);
		}
		private List<Edge2D> BuildEdgesFromMesh()
		{
			Mesh mesh = GridWall.GetComponent<MeshFilter> ().sharedMesh;
			if (mesh == null) {
				// A null result passes through BuildColliderPaths and ApplyPathsToEdgeColliders,
				// which then leave the colliders untouched.
				return null;
			}

			float outlineVertexZPosition = VoxelGridWall.OutlineVertexZPosition;
			Vector3 [] vertices = mesh.vertices;
			int[] triangles = mesh.triangles;
			List<Edge2D> outerEdges = new List<Edge2D>();
			
			// For each triangle, every side whose two corners both sit at the outline depth
			// becomes an edge, oriented in the triangle's own vertex order.
			for (int i = 0; i < triangles.Length - 2; i += 3) {
				Vector3 a = vertices[triangles[i]];
				Vector3 b = vertices[triangles[i + 1]];
				Vector3 c = vertices[triangles[i + 2]];
				
				bool az = CompareVertexZPosition(a, outlineVertexZPosition);
				bool bz = CompareVertexZPosition(b, outlineVertexZPosition);
				bool cz = CompareVertexZPosition(c, outlineVertexZPosition);
				if (az && bz) {
					outerEdges.Add(new Edge2D() { a = a, b = b });
				}
				if (bz && cz) {
					outerEdges.Add(new Edge2D() { a = b, b = c });
				}
				if (cz && az) {
					outerEdges.Add(new Edge2D() { a = c, b = a });
				}
			}

			return outerEdges;
		}

		/// <summary>
		/// Chains edges greedily: it takes the first remaining edge, then repeatedly scans for an
		/// edge ending where the chain starts (prepended) or starting where it ends (appended). A
		/// full pass with no match closes the chain, and the next pass starts a new one. Matching
		/// uses Vector3 ==, which Unity treats as approximate equality.
		/// </summary>
		private List<Vector2[]> BuildColliderPaths(List<Edge2D> outerEdges) {
			
			if (outerEdges == null) {
				return null;
			}

			//> a list of edge sets, where each set is a list of sequentially-connected edges.
			List<List<Edge2D>> edgeSets = new List<List<Edge2D>>();
			List<Edge2D> current = null;
			int loops = 0;

			while (outerEdges.Count > 0) {
				loops++;
				// After 900 outer passes the loop stops, and any edges still unmatched get no
				// collider.
				if (loops > 900) {
					Debug.Log ("LOOP!");
					break;
				}

				// if we don't have a current edge yet, grab one and make sure it
				// gets added to the edge sets so this function will modify it.
				if (current == null) {
					current = new List<Edge2D>();
					current.Add(outerEdges[0]);
					edgeSets.Add(current);
					outerEdges.RemoveAt(0);
				}

				// cycle the list of remaining outerEdges, seeing if we can wedge
				// anything into our current edge set.
				bool foundAny = false;
				for (int i = 0; i < outerEdges.Count; ) {
					Edge2D e = outerEdges[i];
					bool found = false;
					if (e.b == current[0].a) {
						current.Insert(0, e);
						found = true;
					}
					else if (e.a == current[current.Count - 1].b) {
						current.Add(e);
						found = true;
					}

					// if found an edge to attach to the current set, remove it from
					// the outerEdges list.
					if (found) {
						foundAny = true;
						outerEdges.RemoveAt(i);
					}
					else {
						i++;
					}

				}

				// if found any, continue adding onto existing list
				// if not, start a new list.
				// all edge sets will be run through so make sure any disconnected lists
				// iterate through and make their own colliders, too.
				if (!foundAny) {
					current = null;
				}
			}

			// loops through edge sets, creates paths from the edges.
			List<Vector2[]> paths = new List<Vector2[]>();
			foreach (List<Edge2D> set in edgeSets) {
				// A path has one point more than its edges: each edge's start plus the last edge's
				// end. For example, A->B, B->C gives [A,B,C], and a closed loop repeats its first
				// point at the end.
				Vector2[] path = new Vector2[set.Count + 1];
				for (int i = 0; i < set.Count; i++) {
					path[i] = (Vector2)set[i].a;
				}
				path[path.Length-1] = (Vector2)set[set.Count - 1].b;
				paths.Add(path);
			}

			return paths;
		}
		private void ApplyPathsToEdgeColliders (List<Vector2[]> paths, bool addObiColliders) {
			// add created paths to polygon collider points
			if (paths == null) {
				return;
			}

			int i = 0;
			for (; i < paths.Count; i++) {
				Vector2[] path = paths[i];
				if (path.Any()) {
					// Path i always goes to pool slot i, so slots are reused in the same order on
					// each rebuild.
					VoxelGridCollisionPoolObject poolObject = GetCollisionPoolObject(i);
					poolObject.IsActive = true;
					
					EdgeCollider2D edgeCollider = poolObject.EdgeCollider2D;

					// New points are mirrored here because fresh paths come from the unflipped
					// mesh.
					if (Map.IsFlipped)
						FlipCollisionPoints(path);
			
					edgeCollider.points = path;

					if (addObiColliders) {
						// The Obi collider is requested only after the points are set, because
						// EnsureObiColliderExist adds one only when the points are non-empty.
						poolObject.EnsureObiColliderExist();
						poolObject.ObiCollider2D.SourceCollider = poolObject.EdgeCollider2D;
					}
				}
			}

			// Here i equals paths.Count, so every slot beyond the last path is disabled.
			DisableUnusedColliders(i);
		}

		bool CompareVertexZPosition(Vector3 v, float z) {
			// Uses an approximate comparison so that small float differences in vertex depth still
			// count as the outline.
			return Mathf.Approximately(v.z, z);
		}
		#endregion Edge Collider Handling
		#region Helper Classes
		/// <summary>
		/// Pairs one EdgeCollider2D with an optional ObiCollider2D, both as components on the
		/// holder object.
		/// </summary>
		public class VoxelGridCollisionPoolObject
        {
			public EdgeCollider2D EdgeCollider2D { get; private set; }
			public ObiCollider2D ObiCollider2D { get; private set; }

			public void EnsureObiColliderExist()
            {
				if (ObiCollider2D == null)
                {
					if (EdgeCollider2D.points != null && EdgeCollider2D.points.Any())
                    {
						ObiCollider2D = EdgeCollider2D.gameObject.AddComponent<ObiCollider2D>();
						ObiCollider2D.SourceCollider = EdgeCollider2D;
					}
					else
                    {
						Debug.Log("!(EdgeCollider2D.points != null && EdgeCollider2D.points.Any())");
                    }
				}
			}

			/// <summary>
			/// Reads the state from the edge collider alone but writes it to both colliders.
			/// </summary>
			public bool IsActive
            {
				get
                {
					return EdgeCollider2D.enabled;
                }
				set
                {
					EdgeCollider2D.enabled = value;
					if (ObiCollider2D != null)
						ObiCollider2D.enabled = value;
				}
            }

			public static VoxelGridCollisionPoolObject CreateInstanceWithEdgeCollider(GameObject holderObject)
            {
				return new VoxelGridCollisionPoolObject()
				{
					EdgeCollider2D = holderObject.AddComponent<EdgeCollider2D>()
				};
			}
		}
		/// <summary>
		/// Equals treats a-&gt;b and b-&gt;a as the same edge, and XOR hashing is symmetric to
		/// match. The chaining compares the fields directly, so direction still matters there.
		/// </summary>
		struct Edge2D {
			public Vector3 a;
			public Vector3 b;
			public override bool Equals(object obj) {
				if (obj is Edge2D) {
					Edge2D other = (Edge2D)obj;
					return ((other.a == a && other.b == b) || (other.b == a && other.a == b));
				}
				return false;
			}
			public override int GetHashCode() {
				return a.GetHashCode() ^ b.GetHashCode();
			}
			public override string ToString() {
				return "[" + a.x + "," + a.y + "->" + b.x + "," + b.y + "]";
			}
		}

		#endregion Helper Classes
	}
}
