using System.Collections.ObjectModel;

namespace ASK.Core
{
    /// <summary>
    /// A set of access records (access control list), such as the system-wide one held in Global.
    /// </summary>
    public class AccessLevelDataRecordSet : ObservableCollection<AccessRecord>
    {
    }
}
