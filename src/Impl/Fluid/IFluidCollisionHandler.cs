namespace Classes.Impl.Fluid {
    /// <summary>
    /// Receives the fluid contacts that FluidController hands out; returning true keeps later handlers
    /// from getting the same contact.
    /// </summary>
    public interface IFluidCollisionHandler {
        bool HandleFluidGlobalContact(Oni.Contact c);
    }
}
