/*
 * Holds one VoxelMap and its saved voxel list, and rebuilds the map from that list on Start or on
 * the first dig. It also flattens the map's chunks back into a list for saving. Creation and
 * destruction are announced through GameMessenger so a digging controller can track this object.
 * Digs pass through to VoxelMap.EditVoxels, and surface refreshes go chunk by chunk.
 */
using System.Collections.Generic;
using UnityEngine;

using Classes.Impl.Voxels.Core;
using Classes.Core;
using Classes.Core.Utils.Voxels;

namespace Classes.Impl.Voxels
{
    /// <summary>
    /// Awake, Start and OnDestroy also run in the editor, so the map is rebuilt from
    /// SerializedVoxels while editing.
    /// </summary>
    [ExecuteInEditMode]
    public class VoxelMapController : MonoBehaviour
    {
        public VoxelMap            VoxelMap;
        /// <summary>
        /// Layout, per chunk in VoxelMap.chunks order: all of its voxels, then dummyX, dummyY and
        /// dummyT.
        /// </summary>
        public List<Voxel>         SerializedVoxels; // voxels data for reconstruction

        public bool                IsDiggingEnabled = false;

        public const string        CreatedEN = "VoxelMapCreated";
        public const string        DestroyedEN = "VoxelMapDestroyed";

        [ContextMenu("InitializeVoxelMapWithSerializedData")]
        public void InitializeVoxelMapWithSerializedData()
        {
            // A null or empty list gives VoxelMap.Initialize null data, and the chunk resolutions
            // of 0 are passed on as given.
            InitializeVoxelMap(IsSerializedVoxelsExist ? SerializedVoxels : null);
        }

        public void InitializeVoxelMap(List<Voxel> data, int chunkResolutionX = 0, int chunkResolutionY = 0)
        {
            VoxelMap.Initialize(data, chunkResolutionX, chunkResolutionY);
        }

        public bool IsSerializedVoxelsExist => SerializedVoxels != null && SerializedVoxels.Count > 0;

        /// <summary>
        /// Builds the same layout as SaveSerializedData, but into a new list, leaving
        /// SerializedVoxels unchanged.
        /// </summary>
        public List<Voxel> CreateSerializedData()
        {
            var serializedVoxels = new List<Voxel>();
            foreach (var chunk in VoxelMap.chunks)
            {
                foreach (var voxel in chunk.voxels)
                {
                    serializedVoxels.Add(voxel);
                }
                serializedVoxels.Add(chunk.dummyX);
                serializedVoxels.Add(chunk.dummyY);
                serializedVoxels.Add(chunk.dummyT);
            }
            return serializedVoxels;
        }

        [ContextMenu("SaveVoxelsData")]
        public void SaveSerializedData()
        {
            SerializedVoxels.Clear();
            foreach (var chunk in VoxelMap.chunks)
            {
                foreach (var voxel in chunk.voxels)
                {
                    SerializedVoxels.Add(voxel);
                }
                SerializedVoxels.Add(chunk.dummyX);
                SerializedVoxels.Add(chunk.dummyY);
                SerializedVoxels.Add(chunk.dummyT);
            }
        }

        public bool PerformDigging(Vector2 center, float radius, int newState = 0, int stencilIndex = 0, bool shouldRefresh = true, float snapToGridFactor = 0f)
        {
            // Lazy initialization, so a dig that arrives before Start still works on a built map.
            if (!VoxelMap.IsInitialized)
            {
                InitializeVoxelMapWithSerializedData();
            }
            return VoxelMap.EditVoxels(center, radius, newState, stencilIndex, shouldRefresh: shouldRefresh, snapToGridFactor:snapToGridFactor);
        }

        public void RefreshDirtySurfaces()
        {
            for (int i = 0; i < VoxelMap.chunks.Length; i++)
            {
                VoxelMap.chunks[i].RefreshIfDirty();
            }
        }

        void Awake()
        {
            if (VoxelMap == null)
            {
                VoxelMap = GetComponentInChildren<VoxelMap>();
            }
        }

        void Start()
        {
            // Broadcasts before initializing, so listeners receive the controller while its map
            // may not be built yet.
            GameMessenger.Broadcast(CreatedEN, this);
            InitializeVoxelMapWithSerializedData();
        }

        void OnDestroy()
        {
            GameMessenger.Broadcast(DestroyedEN, this);
        }
    }
}
