using System;

namespace ASKAdminLib.ClassValidations
{
    /// <summary>
    /// Sent by UCRangeField when the ranges or the check box of its field change.
    /// </summary>
    public class RangeChangeEventArgs : EventArgs
    {
        public RangeChangeEventArgs(bool changed)
        {
            IsChanged = changed;
        }

        public bool IsChanged { get; private set; }
    }
}
