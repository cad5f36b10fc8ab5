using Classes.Impl.Levels;
using Classes.Impl.Levels.Musics;
using UnityEngine;

namespace Classes.Impl.Customization
{
    public class MusicsCustomizationItem : CustomizationItemBase
    {
        public LevelMusicsController.LevelMusicClip Clip = new LevelMusicsController.LevelMusicClip();

        /// <summary>
        /// The displayed level number from which the shop unlocks this music for free.
        /// </summary>
        public int UnlockLevel = 1;

        public override bool CanUnlock => LevelsController.Instance.CurrentLevelNumber + 1 >= UnlockLevel;
    }
}
