namespace Classes.Impl.Levels.Chunks
{
    /// <summary>
    /// Default chunks are never mirrored; Flippable chunks are mirrored on X when a level lists
    /// them with a negative index.
    /// </summary>
    public enum ChunkType
    {
        Default,
        Flippable
    }
}
