/*
 * Keeps a copy of a mesh's vertices, triangles and UVs in hidden serialized fields, so the mesh
 * can be rebuilt on Awake, including in edit mode, and handed to listed MeshFilters that have
 * none. SerializeMeshData must have run first; until then a restore only logs and returns.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Classes.Impl.Utils
{
[ExecuteInEditMode]
public class MeshSerialization : MonoBehaviour {

    [HideInInspector]
    [SerializeField] 
    private Vector2[] uv;
    [HideInInspector]
    [SerializeField] 
    private Vector3[] verticies;
    [ HideInInspector]
    [SerializeField] 
    private int[] triangles;

    [HideInInspector]
    [SerializeField]
    private bool isSerialized;

    public List<MeshFilter> RestoreTargets;

    /// <summary>
    /// Unity's mesh array properties return copies, so the stored arrays do not change with later
    /// edits to the mesh.
    /// </summary>
    public void SerializeMeshData(Mesh mesh)
    {
        uv = mesh.uv;
        verticies = mesh.vertices;
        triangles = mesh.triangles;
        isSerialized = true;
    }

    public void RestoreTargetsFromSerializedMeshIfNeeded()
    {
        if (!isSerialized)
        {
            Debug.Log("RestoreTargetsFromSerializedMesh(): !isSerialized");
            return;
        }

        // restore mesh
        var restoredMesh = new Mesh();
        // Vertices are set before triangles because Unity checks triangle indices against the
        // vertex count. Normals are not stored, so they are recalculated.
        restoredMesh.vertices = verticies;
        restoredMesh.triangles = triangles;
        restoredMesh.uv = uv;
        restoredMesh.RecalculateNormals();
        restoredMesh.RecalculateBounds();

        foreach (var target in RestoreTargets)
        {
            // Only empty targets are filled, and all of them share this one Mesh instance.
            if (target.sharedMesh == null)
            {
                target.sharedMesh = restoredMesh;
            }
        }
    }

    private void Awake()
    {
        RestoreTargetsFromSerializedMeshIfNeeded();
    }
}
}
