namespace ASK.Core
{
    /// <summary>
    /// Application-wide state; the host fills it before any key is read or written.
    /// </summary>
    public static class Global
    {
        public static PersistentData m_persistentData = new PersistentData();
    }
}
