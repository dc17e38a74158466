using System.Runtime.Serialization;

namespace Pritatro.CommonCPS.Server.EntityModel
{
    /// <summary>
    /// Request to add a radio the server does not know yet.
    /// </summary>
    [DataContract]
    public class AutoAddRadioRequest
    {
    }
}
