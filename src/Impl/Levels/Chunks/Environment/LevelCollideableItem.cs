/*
 * A level item with a Unity 2D collider and an Obi collider. A fluid contact is routed to
 * OnFluidCollisionWithItemCollider only when its other-collider id matches the Unity collider's
 * instance id; subclasses override that method.
 */
using UnityEngine;

using Obi;
using Classes.Core.Utils.Extensions;
using Classes.Impl.Fluid;
using static Oni;
using Classes.Impl.Levels.Chunks.Environment.TubeSystem;
using System;

namespace Classes.Impl.Levels.Chunks.Environment
{
    public class LevelCollideableItem : LevelItemBase
    {
        public Collider2D UnityCollider;

        public ObiCollider2D ObiCollider;

        public override bool IsCollisionDetectionEnabled
        {
            get
            {
                return true;
            }
        }

        public int ColliderId
        {
            get
            {
                // UnityCollider must be assigned here.
                return UnityCollider.GetInstanceID();
            }
        }

        public bool IsCollidersEnabled
        {
            get
            {
                // Reads only the Unity collider's state, while the setter switches both colliders.
                return UnityCollider != null && UnityCollider.enabled;
            }
            set
            {
                if (UnityCollider != null)
                {
                    UnityCollider.enabled = value;
                }

                if (ObiCollider != null)
                {
                    ObiCollider.enabled = value;
                }
            }
        }

        public override bool HandleFluidGlobalContact(Contact c)
        {
            if (c.other == ColliderId)
            {
                OnFluidCollisionWithItemCollider(c);

                // Returning true tells the caller that this item consumed the contact.
                return true;
            }

            return false;
        }

        public virtual void OnFluidCollisionWithItemCollider(Contact c)
        {
        }
    }
}
