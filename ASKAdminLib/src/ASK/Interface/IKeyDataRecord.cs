namespace ASK.Interface
{
    /// <summary>
    /// One system key: the system it opens and its type.
    /// </summary>
    public interface IKeyDataRecord
    {
        int SystemID { get; }

        int KeyType { get; }
    }
}
