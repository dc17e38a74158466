using ASK.Core;

namespace ASK.Interface
{
    /// <summary>
    /// A container of system keys, such as the keys on an iButton.
    /// </summary>
    public interface IKeyRecord
    {
        KeyRecordSet KeyDataList { get; }
    }
}
