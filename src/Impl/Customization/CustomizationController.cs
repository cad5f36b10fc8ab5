using System;
using System.Collections.Generic;
using System.Linq;
using Classes.Core;
using Classes.Core.Storage;
using Classes.Impl.Fluid;
using Classes.Impl.Levels.Musics;

namespace Classes.Impl.Customization
{
    /// <summary>
    /// Keeps the selected item of each item type (saved by asset name) and applies it.
    /// </summary>
    public class CustomizationController : SingletonBehaviour<CustomizationController>
    {
        /// <summary>
        /// Params: <see cref="CustomizationItemBase"/> - the item just applied.
        /// </summary>
        public const string ItemAppliedEN = "CustomizationItemApplied";

        public List<CustomizationItemBase> Items;

        private static string GetSelectedItemDatabaseKey(Type itemType)
        {
            return "Customization.Selected." + itemType.Name;
        }

        public bool IsItemSelected(CustomizationItemBase item)
        {
            return GameDatabaseController.Database.GetString(GetSelectedItemDatabaseKey(item.GetType())) == item.name;
        }

        /// <summary>
        /// Null while no item of the type has been selected.
        /// </summary>
        public T GetSelectedItemOfType<T>() where T : CustomizationItemBase
        {
            return Items.OfType<T>().FirstOrDefault(IsItemSelected);
        }

        public void SelectItem(CustomizationItemBase item)
        {
            GameDatabaseController.Database.SetString(GetSelectedItemDatabaseKey(item.GetType()), item.name);
            ApplyItem(item);
        }

        /// <summary>
        /// A fluid colours the fluid at once; a music becomes the clip of the next level start.
        /// </summary>
        private void ApplyItem(CustomizationItemBase item)
        {
            if (item is FluidCustomizationItem fluidItem)
            {
                FluidController.Instance.SetFluidColor(fluidItem.Color);
            }

            if (item is MusicsCustomizationItem)
            {
                LevelMusicsController.Instance.ApplyCurrentClip();
            }

            GameMessenger.Broadcast(ItemAppliedEN, item);
        }

        private void Start()
        {
            foreach (var item in Items.Where(IsItemSelected))
            {
                ApplyItem(item);
            }
        }
    }
}
