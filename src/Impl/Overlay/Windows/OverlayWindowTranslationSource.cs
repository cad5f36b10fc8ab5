namespace Classes.Impl.Overlay.Windows
{
    /// <summary>
    /// Which screen a window was opened from.
    /// </summary>
    public enum OverlayWindowTranslationSource
    {
        External,
        LevelCompletedPopup
    }
}
