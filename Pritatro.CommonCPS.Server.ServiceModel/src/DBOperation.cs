/*
 * Lists the kinds of database operation, with None as the zero value.
 */
namespace Pritatro.CommonCPS.Server.ServiceModel
{
    public enum DBOperation
    {
        /// <summary>
        /// Zero is also the default value, so an unset field reads as None.
        /// </summary>
        None = 0,
        Read,
        Write,
    }
}
