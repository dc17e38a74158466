using System.Runtime.Serialization;

namespace JobServiceAccessor
{
    /// <summary>
    /// Options of one file in AsyncDownloadPackages.
    /// </summary>
    [DataContract]
    public class DownlaodItemParam
    {
    }
}
