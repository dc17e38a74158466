namespace ASK.Interface
{
    /// <summary>
    /// Kind of a system key; the value is what request files and the database store.
    /// </summary>
    public enum KeyType
    {
        ADVSystemKey = 0,
        ADVWAN_KMF_Id_Key = 1,
        ADVConvKey = 2
    }
}
