using System.Runtime.Serialization;

namespace Pritatro.CommonCPS.Server.EntityModel
{
    /// <summary>
    /// A package kept on the server.
    /// </summary>
    [DataContract]
    public class Package
    {
    }
}
