namespace Pritatro.Common.Communication.CommonUtil
{
    /// <summary>
    /// Product identifier and model number of a broadband device as it reports them.
    /// </summary>
    public class PBBDeviceInfo
    {
        public string ProductIdentifier { get; set; }
        public string ModelNumber { get; set; }
    }

    public enum ProductFamily
    {
        RADIO,
        CHARGER
    }
}
