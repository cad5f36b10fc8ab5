namespace Classes.Impl.Overlay.Windows
{
    public enum OverlayWindowType
    {
        Shop,
        Settings
    }
}
