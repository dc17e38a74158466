namespace Pritatro.CommonCPS.Server.CommonDBConstants
{
    /// <summary>
    /// Operation a PBA is downloaded for.
    /// </summary>
    public enum TaskOpType
    {
    }
}
