/*
 * Builds 2D edge colliders from the outline of a mesh. Each triangle edge whose two vertices both
 * lie on the wall outline Z plane is collected. These edges are chained head to tail into paths,
 * and each path becomes a point array that replaces the target's EdgeCollider2D components, and
 * optionally its ObiCollider2D components. Data passes BuildEdgesFromMesh, then
 * BuildColliderPaths, then ApplyPathsToEdgeColliders. A null result from the first step passes
 * through the other two, so existing colliders are left untouched when there is no mesh.
 */
using System.Collections.Generic;
using System.Linq;
using Classes.Impl.Voxels.Core;
using Obi;
using UnityEngine;

namespace Classes.Impl.Utils
{
    public static class EdgeCollider2DGeneratorFromMeshRenderer
    {
        /// <summary>
        /// Single public entry point. addObiColliders decides both whether existing ObiCollider2D
        /// components are removed and whether new ones are added next to each edge collider.
        /// </summary>
        public static void CreateEdgeColliders2DForGameObject(GameObject target, bool addObiColliders = true)
        {
            ApplyPathsToEdgeColliders(BuildColliderPaths(BuildEdgesFromMesh(target)), target, addObiColliders: addObiColliders);
        }

        /// <summary>
        /// Creates a list of edges from the given mesh for each triangle with 2 edge vertices on the same Z-axis.
        /// Only the supplied mesh filter is considered.
        /// </summary>
        private static List<Edge2D> BuildEdgesFromMesh(GameObject target)
        {
            var meshFilter = target.GetComponent<MeshFilter>();

            // Returning null here makes both later steps return early, so nothing is destroyed or
            // added.
            if (meshFilter.sharedMesh == null)
                return null;

            var mesh = meshFilter.sharedMesh;

            // A vertex counts as outline only if its Z matches this value within
            // Mathf.Approximately.
            float wallZPosition = VoxelGridWall.OutlineVertexZPosition;

            var vertices = mesh.vertices;

            var triangles = mesh.triangles;

            var polyGenEdges = new List<Edge2D>();

            // Steps one triangle (three indices) at a time; the bound keeps a trailing incomplete
            // triple from being read.
            for (int i = 0; i < triangles.Length - 2; i += 3)
            {
                var vertexA = vertices[triangles[i]];
                var vertexB = vertices[triangles[i + 1]];
                var vertexC = vertices[triangles[i + 2]];

                // Each flag refers to one vertex (A, B, C); an edge is kept when both of its end vertices are on the plane.
                bool aOnPlane = CompareVertexZPosition(vertexA, wallZPosition);
                bool bOnPlane = CompareVertexZPosition(vertexB, wallZPosition);
                bool cOnPlane = CompareVertexZPosition(vertexC, wallZPosition);

                // Edges keep the triangle's winding (A→B, B→C, C→A), which gives them a direction
                // the path builder chains on. For example, if only A and B are on the plane, just
                // A→B is added. If all three are on the plane, all three edges are added.
                if (aOnPlane && bOnPlane)
                {
                    polyGenEdges.Add(new Edge2D()
                    {
                        a = vertexA,
                        b = vertexB
                    });
                }

                if (bOnPlane && cOnPlane)
                {
                    polyGenEdges.Add(new Edge2D()
                    {
                        a = vertexB,
                        b = vertexC
                    });
                }

                if (cOnPlane && aOnPlane)
                {
                    polyGenEdges.Add(new Edge2D()
                    {
                        a = vertexC,
                        b = vertexA
                    });
                }
            }

            return polyGenEdges;
        }

        /// <summary>
        /// Links the given edges together to form full collider paths.
        /// </summary>
        private static List<Vector2[]> BuildColliderPaths(List<Edge2D> outerEdges)
        {
            if (outerEdges == null)
                return null;

            var paths = new List<List<Edge2D>>();

            List<Edge2D> currentPath = null;

            // Counts outer passes; after 900 passes the loop logs and stops, leaving any remaining
            // edges out of the result while the paths already built are still returned.
            int loopIndex = 0;

            while (outerEdges.Count > 0)
            {
                loopIndex++;

                if (loopIndex > 900)
                {
                    Debug.Log("LOOP!");
                    break;
                }

                // Starts a new path from the first unused edge whenever the previous path could
                // not grow.
                if (currentPath == null)
                {
                    currentPath = new List<Edge2D>();
                    currentPath.Add(outerEdges[0]);
                    paths.Add(currentPath);
                    outerEdges.RemoveAt(0);
                }

                var additionOccurred = false;

                // i advances only when nothing was removed, because RemoveAt shifts the next edge
                // into slot i. An edge is prepended if its end meets the path's start, else
                // appended if its start meets the path's end, using Unity's approximate Vector3
                // equality.
                for (int i = 0; i < outerEdges.Count;)
                {
                    var edge = outerEdges[i];

                    bool added = false;

                    if (edge.b == currentPath[0].a)
                    {
                        currentPath.Insert(0, edge);
                        added = true;
                    }
                    else if (edge.a == currentPath[currentPath.Count - 1].b)
                    {
                        currentPath.Add(edge);
                        added = true;
                    }

                    if (added)
                    {
                        additionOccurred = true;
                        outerEdges.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }

                // A full pass with no addition means the path is finished. A pass that did add is
                // repeated with the same path, since edges skipped earlier may now connect.
                if (!additionOccurred)
                {
                    currentPath = null;
                }
            }

            //Converts the paths to arrays
            var colliderPaths = new List<Vector2[]>();
            foreach (var path in paths)
            {
                // n chained edges give n+1 points: each edge's start plus the last edge's end. For
                // example, P→Q, Q→R gives [P, Q, R]; a closed loop ends with its first point
                // repeated. Assigning to Vector2 drops Z.
                var vertices = new Vector2[path.Count + 1];

                for (int i = 0; i < path.Count; i++)
                    vertices[i] = path[i].a;

                vertices[vertices.Length - 1] = path[path.Count - 1].b;

                colliderPaths.Add(vertices);
            }

            return colliderPaths;
        }

        /// <summary>
        /// Applies the given paths as edge colliders to the target.
        /// </summary>
        private static void ApplyPathsToEdgeColliders(List<Vector2[]> paths, GameObject target, bool addObiColliders)
        {
            if (paths == null)
                return;

            // Components are gathered before any are destroyed; Object.Destroy takes effect later
            // in the frame, not immediately.
            var edgeColliders = target.GetComponents<EdgeCollider2D>();
            var obiColliders = target.GetComponents<ObiCollider2D>();

            foreach (var edgeCollider in edgeColliders)
                Object.Destroy(edgeCollider);

            // Existing Obi colliders are removed only when replacements will be added; otherwise
            // they stay.
            if (addObiColliders)
            {
                foreach (var obiCollider in obiColliders)
                    Object.Destroy(obiCollider);
            }


            foreach (var path in paths)
            {
                if (path.Any())
                {
                    var edgeCollider = target.AddComponent<EdgeCollider2D>();
                    edgeCollider.points = path;

                    if (addObiColliders)
                    {
                        // Each new Obi collider is paired with the edge collider just created
                        // through SourceCollider.
                        var obiEdgeCollider = target.AddComponent<ObiCollider2D>();
                        obiEdgeCollider.SourceCollider = edgeCollider;
                    }
                }
            }
        }

        private static bool CompareVertexZPosition(Vector3 v, float z)
        {
            return Mathf.Approximately(v.z, z);
        }

        /// <summary>
        /// Represents a single 2D edge (connection between two 3D vertices).
        /// </summary>
        private struct Edge2D
        {
            public Vector3 a;
            public Vector3 b;

            /// <summary>
            /// Two edges are equal in either direction (A→B equals B→A); the XOR hash is symmetric,
            /// so equal edges hash alike.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is Edge2D)
                {
                    var other = (Edge2D)obj;
                    return (other.a == a && other.b == b) ||
                        (other.b == a && other.a == b);
                }

                return false;
            }

            public override int GetHashCode()
            {
                return a.GetHashCode() ^ b.GetHashCode();
            }

            public override string ToString()
            {
                // Prints only X and Y, matching the 2D use of the edge.
                return "[" + a.x + "," + a.y + "->" + b.x + "," + b.y + "]";
            }
        }
    }
}
