namespace Pritatro.Common.Communication.CommonFile
{
    /// <summary>
    /// The first bytes of a .cmp codeplug file.
    /// </summary>
    public class CodeplugCommFileHeader
    {
        public byte HeaderVer { get; set; }
        public FullDeltaCodeplug FullDelta { get; set; }
        public InfoLevel Level { get; set; }
    }

    public enum FullDeltaCodeplug : byte
    {
        FULL_CODEPLUG
    }

    /// <summary>
    /// ExtendedInfo files carry the DenaliValidInfo of the radio after the header.
    /// </summary>
    public enum InfoLevel : byte
    {
        ExtendedInfo
    }
}
