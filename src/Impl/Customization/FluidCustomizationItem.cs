using UnityEngine;

namespace Classes.Impl.Customization
{
    public class FluidCustomizationItem : CustomizationItemBase
    {
        /// <summary>
        /// The shop prints these names as its tier labels, in this order.
        /// </summary>
        public enum FluidCustomizationItemTier
        {
            Common,
            Rare,
            Epic
        }

        public Color Color = Color.white;

        public FluidCustomizationItemTier Tier;
    }
}
