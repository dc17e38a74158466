using System.ComponentModel;

namespace ASK.Core
{
    /// <summary>
    /// One value range (Minimum to Maximum, 0..0xFFFFFFFF) of a codeplug field in a limited
    /// access level. A row of the range editor's grid; both ends empty is an allowed row.
    /// </summary>
    public class AccessFieldValueRange : INotifyPropertyChanged
    {
        private uint? m_Minimum;
        private uint? m_Maximum;
        private bool m_IsValid = true;
        private string m_ErrorMsg = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        public uint? Minimum
        {
            get { return m_Minimum; }
            set { m_Minimum = value; OnPropertyChanged("Minimum"); }
        }

        public uint? Maximum
        {
            get { return m_Maximum; }
            set { m_Maximum = value; OnPropertyChanged("Maximum"); }
        }

        /// <summary>
        /// Outcome of the last row validation; a row not yet validated counts as valid.
        /// </summary>
        public bool IsValid
        {
            get { return m_IsValid; }
            set { m_IsValid = value; OnPropertyChanged("IsValid"); }
        }

        public string ErrorMsg
        {
            get { return m_ErrorMsg; }
            set { m_ErrorMsg = value; OnPropertyChanged("ErrorMsg"); }
        }

        public ushort FieldID { get; set; }

        #endregion

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
