namespace Classes.Impl.Levels.UI
{
    /// <summary>
    /// The kinds of content the level popup can show; each UILevelPopupContent child reports one.
    /// </summary>
    public enum UILevelPopupContentType
    {
        Menu,
        Tutorial,
        LevelCompleted
    }
}
