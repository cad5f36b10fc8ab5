namespace Classes.Impl.Missions
{
    /// <summary>
    /// Also part of database keys ("Missions." + name + ".AmountOfPassedMissions"), so renaming a
    /// value resets its saved progress.
    /// </summary>
    public enum MissionName
    {
        CollectGems,
        ExplodeTNTs,
        ReachLevel,
        UseTubes
    }
}
