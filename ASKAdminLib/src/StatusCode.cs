/*
 * Defines numeric status codes in three bands, with information codes offset from 0x30008000,
 * warnings based at 0x40008000 and errors offset from 0x50008000. GetCodeMsg turns three of these
 * codes into resource messages.
 */
using Pritatro.CommonCPS.ResourceRepository;

namespace ASKAdminLib
{
    public class StatusCode
    {
        public const uint S_OK = 0x00000000;

        public const uint E_INFO_BASE = 0x30008000;             // success status codes
        public const uint E_SET_PIN_SUCCESS = E_INFO_BASE + 0x0001; //Set pin number operation succeeded
        public const uint E_SET_PIN_CANCEL = E_INFO_BASE + 0x0002; //User cancels set pin number prompt

        public const uint E_WARNING_BASE = 0x40008000;          // warnings
        public const uint E_ERROR_BASE = 0x50008000;            // errors

        public const uint E_ERROR_SET_PIN_FAILED = E_ERROR_BASE + 0x0001; //Operation of setting pin number failed

        /// <summary>
        /// Example: E_SET_PIN_SUCCESS, 0x30008000 + 0x0001 = 0x30008001, maps to
        /// Password_Update_Success; S_OK, the three bases and any other value fall to default and
        /// return null.
        /// </summary>
        public static string GetCodeMsg(uint status)
        {
            string codeText = null;
            switch (status)
            {
                case E_SET_PIN_CANCEL:
                   codeText =  Resources.Password_Cancel;
                    break;
                case E_SET_PIN_SUCCESS:
                    codeText = Resources.Password_Update_Success;
                    break;
                case E_ERROR_SET_PIN_FAILED:
                    codeText = Resources.Password_Update_Error;
                    break;
                default:
                    break;
            }
           return codeText;
        }
    }
}
