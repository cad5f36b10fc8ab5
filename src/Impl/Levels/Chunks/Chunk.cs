using UnityEngine;

using Classes.Core.Utils.Extensions;
using Classes.Impl.Levels.Chunks.Environment.TubeSystem;
using Classes.Impl.Voxels;
using Classes.Impl.Voxels.Core;
using System;
using Classes.Core;

namespace Classes.Impl.Levels.Chunks
{
    /// <summary>
    /// A stackable level section placed below the previous one, optionally mirrored on X and
    /// activated when the player reaches it.
    /// </summary>
    public class Chunk : MonoBehaviour
    {
        public int MinLevel = 0;
        public bool ShouldBeAddedToPrefabs = true;

        public Transform TopAnchor;

        public Transform BottomAnchor;

        public bool CanXFlip = true;

        public const string ChunkXFlippedEN = "ChunkXFlipped";
        public ChunkType Type;
        public const string ChunkActivatedEN = "ChunkActivated";

        public VoxelMapController VoxelMapController;

        /// <summary>
        /// With no previous chunk, the top anchor is aligned to the top edge of the main camera's
        /// orthographic view; otherwise it is aligned to the previous chunk's bottom anchor.
        /// </summary>
        public void Positionate(Chunk previousChunk, bool isFlipped = false)
        {
            Bounds bounds = Camera.main.OrthographicBounds();
            Positionate(previousChunk == null ? bounds.center.y + bounds.extents.y : previousChunk.BottomAnchor.transform.position.y, isFlipped);
        }

        private void Positionate(float yTopPosition, bool isFlipped = false)
        {
            // Translates by the gap between the wanted top and the current TopAnchor, so the
            // result does not depend on where the pivot sits inside the chunk.
            float offset = yTopPosition - TopAnchor.transform.position.y;
            transform.Translate(0f, offset, 0f);
            // Centres the chunk horizontally on the camera, so an X flip mirrors it around the
            // view centre.
            transform.SetPositionX(Camera.main.transform.GetPositionX());

            SetupXFlip(isFlipped);
        }

        // ---------------------------- x-Flip logic ------------------------------

        public bool IsXFlipped { get; private set; } = false;

        /// <summary>
        /// Indicates whether this chunk has been activated (player has reached the first EndTube of this chunk).
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// This is first time code called after positinoation of this chunk
        /// </summary>
        /// <param name="isFlipped"></param>
        private void SetupXFlip(bool isFlipped)
        {
            // Default chunks and chunks with MinLevel of 20 or more are never flipped, and
            // IsXFlipped stays false for them even when isFlipped is true.
            if (Type == ChunkType.Default || MinLevel >= 20)
            {
                return;
            }

            IsXFlipped = isFlipped;

            // get all maps in chunk
            VoxelMap[] maps = this.GetComponentsInChildren<VoxelMap>(true);

            // we have to wait for some object awake, for example discovery tube directions needs this, because it is called in Awake
            GameScheduler.ScheduleInNextFrame(() =>
            {

                if (isFlipped)
                {
                    // Uses the negative absolute value, so a scale that is already negative stays
                    // mirrored instead of flipping back.
                    transform.SetScaleX(-Mathf.Abs(transform.GetScaleX()));

                    foreach (VoxelMap map in maps)
                    {
                        // in order to make Flip, we must trigget map first, before we start executing logic, because Flip won't call any methods
                        map.IsFlipped = true;

                        VoxelGridCollision[] collisions = map.GetComponentsInChildren<VoxelGridCollision>(true);

                        // update voxel surface
                        VoxelGridSurface[] voxelGridSurfaces = map.GetComponentsInChildren<VoxelGridSurface>(true);       

                        foreach (VoxelGridCollision collision in collisions)
                        {
                            // flip game objects for this collision (in order to spawn at correct place)
                            collision.FlipGameObjectAndCollisionPoints();
                        }

                        foreach (VoxelGridSurface surface in voxelGridSurfaces)
                        {
                            surface.UpdateUVs();
                        }
                    }

                    // Items listening for this event mirror their own parts, so it has to come
                    // after the chunk's own scale and maps are flipped.
                    GameMessenger.Broadcast(ChunkXFlippedEN, this);
                }
            });

            
        }

        #region --- Discovery ---

        /// <summary>
        /// Used to activate levels (VFX for them and etc.)
        /// </summary>
        public void Activate(bool isResuming = false)
        {
            // activate emitter if this is the level with discovery (not on resuming)
            InitialTube initialTube = transform.GetComponentInChildren<InitialTube>();
            // When resuming, the emitter is not started again; the chunk is still marked active
            // and the event is still broadcast.
            if (initialTube != null && !isResuming)
            {
                initialTube.ConnectedEmitter.StartEmitting();
            }

            IsActive = true;
            GameMessenger.Broadcast(ChunkActivatedEN, this);

        }
        #endregion

        private void CheckVoxelMapControllerExist()
        {
            if (VoxelMapController == null)
            {
                // Falls back to the first controller found among the children; if there is none,
                // the log line below throws on a null reference.
                VoxelMapController = this.GetComponentInChildren<VoxelMapController>();

                Debug.Log("UpdateVoxelsSerializedData(): assigning '" + VoxelMapController.gameObject.name + "'");
            }
        }
    }
}
