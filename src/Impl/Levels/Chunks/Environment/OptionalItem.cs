using UnityEngine;

namespace Classes.Impl.Levels.Chunks.Environment
{
    /// <summary>
    /// An item with a spawn chance and a minimum level. The chance and level are only stored here.
    /// </summary>
    public class OptionalItem : LevelItemBase
    {
        // If this object is optional - it have random chance to spawn with this chunk. Otherwise it will spawn always.
        // 0f - 100% not spawn, 1f - 100% spawn
        public float SpawnProbability = 0.5f;

        public int SpawnMinLevel;

        public override bool IsCollisionDetectionEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Shortcut for "Disabled"
        /// </summary>
        public const string DisabledState = "Disabled";

        /// <summary>
        /// Shortcut for "Enabled"
        /// </summary>
        public const string EnabledState = "Enabled";

        public override void LoadState(string state)
        {
        }

        private void Start()
        {
        }
    }
}
