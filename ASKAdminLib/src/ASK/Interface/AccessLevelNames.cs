namespace ASK.Interface
{
    /// <summary>
    /// Primary keys of the two shared access levels; every other record is a limited level.
    /// The order follows AccessLevelSelectionIndex.
    /// </summary>
    public enum AccessLevelNames
    {
        UNLIMITED,
        UNLIMITEDWITHOUTWRITEPROTECT
    }
}
