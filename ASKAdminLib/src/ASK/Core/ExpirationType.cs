namespace ASK.Core
{
    /// <summary>
    /// How a hardware key expires, kept in its MASK file. Keys are formatted with an expiration date.
    /// </summary>
    public enum ExpirationType
    {
        kExpirationDate
    }
}
