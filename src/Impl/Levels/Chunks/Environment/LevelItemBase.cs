/*
 * The base for level items. While enabled, it listens for the level turning upside down and for
 * chunk x-flips, and it turns or mirrors the objects listed for it so they keep their on-screen
 * orientation. It also saves per-item state through the current level, and subclasses hook into it
 * through virtual members.
 */
using System.Collections.Generic;

using UnityEngine;

using Classes.Impl.Customization;
using Classes.Impl.Fluid;
using Classes.Impl.Levels.Chunks;
using Classes.Impl.Levels.Skins;
using Classes.Core;
using Classes.Core.Utils.Extensions;
using UnityEngine.Serialization;
using System.Linq;

namespace Classes.Impl.Levels.Chunks.Environment
{
    public class LevelItemBase : FluidInteractableBehaviour
    {
        /// <summary>
        /// FormerlySerializedAs keeps values that were serialized under the old field names.
        /// </summary>
        [FormerlySerializedAs("FlipXObjects")]
        public List<GameObject> FlipXKeepScaleObjects;

        [FormerlySerializedAs("FlipYObjects")]
        public List<GameObject> UpsideDownKeepScaleObjects;

        // -------------------------------- serialization -------------------------------
        protected void SaveState(string state)
        {
            // With no current level the state is simply not saved.
            if (LevelsController.Instance.CurrentLevel != null)
            {
                LevelsController.Instance.CurrentLevel.SetLevelItemState(this, state);
            }
        }

        public virtual void LoadState(string state)
        {

        }

        // -------------------------------- Skins ---------------------------------

        public virtual void ApplyLevelSkin(LevelSkin s)
        {
            
        }
        
        // ------------------------------- Events ----------------------------------

        private void OnChunkFlippedByXAxis(Chunk c)
        {
            // Every item receives every flip broadcast; only items under the flipped chunk react.
            // GetComponentInParent also checks this object itself.
            if (c == GetComponentInParent<Chunk>())
            {
                OnChunkFlippedByXAxis();
            }
        }

        public virtual void OnChunkFlippedByXAxis()
        {
            if (FlipXKeepScaleObjects != null && FlipXKeepScaleObjects.Any())
            {
                foreach (GameObject go in FlipXKeepScaleObjects)
                {
                    // Forcing a negative x scale makes repeated calls harmless. Under a chunk
                    // whose x scale is negative, the two signs cancel, so these objects do not
                    // appear mirrored.
                    go.transform.SetScaleX(-Mathf.Abs(go.transform.GetScaleX()));
                }
            }
        }

        public virtual void OnLevelBecameUpsideDown()
        {
            if (UpsideDownKeepScaleObjects != null && UpsideDownKeepScaleObjects.Any())
            {
                foreach (GameObject go in UpsideDownKeepScaleObjects)
                {
                    // Null entries are skipped.
                    if(go == null || go.transform == null)
                    {
                        continue;
                    }

                    var z = go.transform.rotation.eulerAngles.z;

                    // Each event adds another half turn, so two upside-down events return an
                    // object to its starting angle.
                    z += 180;

                    go.transform.rotation = Quaternion.Euler(go.transform.rotation.eulerAngles.x, go.transform.rotation.eulerAngles.y, z);
                }
            }
        }

        // --------------------------------- MonoBehaviour -------------------------
        protected override void OnEnable()
        {
            // Listeners are added on enable and removed on disable, so a disabled item misses flip
            // and upside-down events.
            GameMessenger.AddEventListener(Level.LevelBecameUpsideDownEN, OnLevelBecameUpsideDown);
            GameMessenger.AddEventListener<Chunk>(Chunk.ChunkXFlippedEN, OnChunkFlippedByXAxis);
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            GameMessenger.RemoveEventListener(Level.LevelBecameUpsideDownEN, OnLevelBecameUpsideDown);
            GameMessenger.RemoveEventListener<Chunk>(Chunk.ChunkXFlippedEN, OnChunkFlippedByXAxis);

            base.OnDisable();
        }

        /// <summary>
        /// An empty virtual Awake lets subclasses such as Gate and Gem add setup and still call
        /// base.Awake.
        /// </summary>
        protected virtual void Awake()
        {
        }
    }
}
