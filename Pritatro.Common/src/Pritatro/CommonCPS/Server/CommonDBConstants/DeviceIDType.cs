namespace Pritatro.CommonCPS.Server.CommonDBConstants
{
    /// <summary>
    /// Kind of identifier a device is queried by.
    /// </summary>
    public enum DeviceIDType
    {
    }
}
