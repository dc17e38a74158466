namespace ASK.Core
{
    /// <summary>
    /// What an access level grants: unlimited without write protect (kFullWriteProtect), unlimited
    /// (kNergal), or limited to its own records.
    /// </summary>
    public enum KeyAccessLevelType
    {
        kFullWriteProtect,
        kNergal,
        kLimited
    }
}
