namespace ASK.Interface
{
    /// <summary>
    /// Where a stored system key came from (AzSystemKeyPermission.Source).
    /// </summary>
    public enum KeyDataSource
    {
        IBUTTON_IMPORT = 0,
        FILE_IMPORT = 2
    }
}
