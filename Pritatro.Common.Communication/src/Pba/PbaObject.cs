using System.Collections.Generic;

namespace Pritatro.Common.Communication.Pba
{
    /// <summary>
    /// What is read from or written to one radio: its codeplug, the checks the radio makes before
    /// taking it, and what the last read found.
    /// </summary>
    public class PbaObject
    {
        /// <summary>
        /// The device password that opens the session.
        /// </summary>
        public string Password { get; set; }

        public bool IsFactoryResetOp { get; set; }

        public int RebootCount { get; set; }

        public bool IsStaged { get; set; }

        public DenaliValidInfo DenaliValidInfo { get; set; }

        public List<ValidationField> ValidationFields { get; private set; }

        public CodeplugData CodeplugData { get; private set; }

        /// <summary>
        /// Set instead of CodeplugData when the radio gives its codeplug as a raw .bbf file.
        /// </summary>
        public byte[] CodeplugBBFBuffer { get; set; }

        public PbbReadData PbbReadData { get; set; }

        public PbaObject()
        {
            DenaliValidInfo = new DenaliValidInfo();
            ValidationFields = new List<ValidationField>();
            CodeplugData = new CodeplugData();
        }
    }

    /// <summary>
    /// The radio a codeplug is meant for; the radio checks these before it takes the codeplug.
    /// </summary>
    public class DenaliValidInfo
    {
        public string ModelNumber { get; set; }
        public string SerialNumber { get; set; }
        public string RadioUuid { get; set; }
        public string CodeplugVersion { get; set; }
    }

    /// <summary>
    /// A value the radio must already hold, in bits of one block of one partition, before it
    /// takes the codeplug; BypassMissing leaves it unchecked.
    /// </summary>
    public class ValidationField
    {
        public bool BypassMissing { get; set; }
        public int PartitionID { get; set; }
        public int BlockType { get; set; }
        public int BlockID { get; set; }
        public int OffsetInBits { get; set; }
        public int LengthInBits { get; set; }
        public byte[] Content { get; set; }
    }

    /// <summary>
    /// The codeplug: its version and the content of each partition by partition id.
    /// </summary>
    public class CodeplugData
    {
        public string CPVersion { get; set; }

        public SortedDictionary<int, byte[]> Partitions { get; private set; }

        public CodeplugData()
        {
            Partitions = new SortedDictionary<int, byte[]>();
        }
    }

    /// <summary>
    /// What the device inventory reported at the last read.
    /// </summary>
    public class PbbReadData
    {
        public InnerInventory Inventory { get; private set; }

        public string CodeplugVersion
        {
            get { return Inventory.bpCodeplugVersion; }
        }

        public PbbReadData(InnerInventory inventory)
        {
            Inventory = inventory;
        }
    }
}
