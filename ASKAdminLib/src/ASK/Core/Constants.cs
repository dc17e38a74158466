using System;

namespace ASK.Core
{
    /// <summary>
    /// Paths shared by the admin tool.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The common application data folder, without a trailing separator.
        /// </summary>
        public static readonly string COMMON_APPLICATION_PATH = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
    }
}
