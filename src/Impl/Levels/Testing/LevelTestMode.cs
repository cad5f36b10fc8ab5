namespace Classes.Impl.Levels.Testing
{
    /// <summary>
    /// None plays the level data; SingleChunk and ChunksSequence build every level from the chunks
    /// set on LevelsTestingController instead.
    /// </summary>
    public enum LevelTestMode
    {
        None,
        SingleChunk,
        ChunksSequence
    }
}
