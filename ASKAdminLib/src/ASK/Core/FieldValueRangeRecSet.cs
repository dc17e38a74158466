using System.Collections.ObjectModel;

namespace ASK.Core
{
    /// <summary>
    /// The value ranges of one codeplug field, kept in an AccessRecord. It is the ItemsSource of
    /// the range editor's grid, which adds new rows to it.
    /// </summary>
    public class FieldValueRangeRecSet : ObservableCollection<AccessFieldValueRange>
    {
        public FieldValueRangeRecSet(ushort fieldId)
        {
            FieldID = fieldId;
        }

        public ushort FieldID { get; private set; }
    }
}
