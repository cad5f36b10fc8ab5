/*
 * Base for components that react to fluid contacts. On enable it broadcasts itself under
 * CollisionHandlerCreatedEN, and on disable under CollisionHandlerDestroyedEN, so FluidController
 * adds it to or removes it from the handlers it asks about each contact. Subclasses can opt out,
 * and return true from HandleFluidGlobalContact to stop later handlers.
 */
using Classes.Core;
using UnityEngine;

namespace Classes.Impl.Fluid {
    public abstract class FluidInteractableBehaviour : MonoBehaviour, IFluidCollisionHandler {
        public virtual bool IsCollisionDetectionEnabled {
            get { return true; }
        }

        protected virtual void OnEnable() {
            if (IsCollisionDetectionEnabled) {
                GameMessenger.Broadcast(FluidController.CollisionHandlerCreatedEN, (IFluidCollisionHandler) this);
            }
        }

        protected virtual void OnDisable() {
            if (IsCollisionDetectionEnabled) {
                GameMessenger.Broadcast(FluidController.CollisionHandlerDestroyedEN, (IFluidCollisionHandler) this);
            }
        }

        public virtual bool HandleFluidGlobalContact(Oni.Contact c) {
            return false;
        }
    }
}
