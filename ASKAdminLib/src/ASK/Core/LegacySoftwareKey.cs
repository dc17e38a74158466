using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using Pritatro.CommonCPS.ResourceRepository;

namespace ASK.Core
{
    /// <summary>
    /// A system key kept in a software key file of the earlier tools. The file holds the System ID
    /// as hexadecimal text (e.g. "1A2"), surrounding white space allowed.
    /// </summary>
    public class LegacySoftwareKey
    {
        #region Constructor

        public LegacySoftwareKey()
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Reads the System ID from a legacy software key file.
        /// </summary>
        /// <param name="filePath">The key file</param>
        /// <param name="status">Receives a FileError status when the file can't be read as a key</param>
        /// <returns>The System ID, or 0 when the file can't be read as a key</returns>
        public int readASystemKey(string filePath, Collection<StatusMsg> status)
        {
            int systemId;
            try
            {
                string keyText = File.ReadAllText(filePath).Trim();
                if (!int.TryParse(keyText, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out systemId))
                {
                    status.Add(new StatusMsg(AskStatusType.FileError, string.Format(Resources.Error_Reading_Legacy_Software_System_Key, filePath), 0));
                    return 0;
                }
            }
            catch (Exception ex)
            {
                status.Add(new StatusMsg(AskStatusType.FileError, ex.Message, 0));
                return 0;
            }
            return systemId;
        }

        #endregion
    }
}
