using System;
using Classes.Core.Storage;
using UnityEngine;

namespace Classes.Impl.Customization
{
    /// <summary>
    /// A shop item. Its asset name keys its saved state, so every item needs a unique name.
    /// </summary>
    public abstract class CustomizationItemBase : ScriptableObject
    {
        /// <summary>
        /// Price in gems; an item that costs nothing is unlocked from the start.
        /// </summary>
        public int Gems;

        public string DisplayNameLocalizationKey;

        private string UnlockedDatabaseKey => "Customization." + name + ".Unlocked";

        public bool IsUnlocked => Gems <= 0 || GameDatabaseController.Database.GetBool(UnlockedDatabaseKey);

        /// <summary>
        /// Whether the item may be unlocked without paying for it now.
        /// </summary>
        public virtual bool CanUnlock => true;

        public bool IsSelected => CustomizationController.Instance.IsItemSelected(this);

        public void Unlock(Action onComplete)
        {
            GameDatabaseController.Database.SetBool(UnlockedDatabaseKey, true);
            onComplete?.Invoke();
        }
    }
}
