namespace JobServiceAccessor
{
    /// <summary>
    /// Configuration calls of an executor to the server.
    /// </summary>
    public interface IConfigServerAccessor
    {
    }
}
