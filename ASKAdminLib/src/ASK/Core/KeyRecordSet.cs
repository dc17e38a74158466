using System.Collections.ObjectModel;

namespace ASK.Core
{
    /// <summary>
    /// Record set containing key data: the system keys of one key container.
    /// </summary>
    public class KeyRecordSet : ObservableCollection<KeyDataRecord>
    {
    }
}
