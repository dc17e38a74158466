namespace Pritatro.CommonCPS.Server.CommonDBConstants
{
    /// <summary>
    /// Kind of package.
    /// </summary>
    public enum PACType
    {
    }
}
