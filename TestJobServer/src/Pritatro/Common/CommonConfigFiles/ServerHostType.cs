namespace Pritatro.Common.CommonConfigFiles
{
    /// <summary>
    /// Kind of server an executor works for.
    /// </summary>
    public enum ServerHostType
    {
        RM_SERVER
    }
}
