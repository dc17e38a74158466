using System;

namespace ASKAdminLib.ClassValidations
{
    /// <summary>
    /// Sent by UCRangeField after each update, telling whether its field holds an invalid range.
    /// </summary>
    public class RangeInvalidEventArgs : EventArgs
    {
        public RangeInvalidEventArgs(bool invalid)
        {
            IsInvalid = invalid;
        }

        public bool IsInvalid { get; private set; }
    }
}
