/*
 * Lists the error codes a CommonException can carry. The constructor that takes only a code uses
 * the member's name as the exception message, so renaming a member changes the text callers see.
 */
namespace Pritatro.Common.CustomException
{
    /// <summary>
    /// Error codes carried by CommonException.
    /// </summary>
    public enum CommonErrorCode
    {
        /// <summary>
        /// No member has an explicit value, so each is numbered by its position from 0; inserting
        /// or reordering members renumbers every later one.
        /// </summary>
        InvalidArgument,
        IncorrectArgument,
        DecompressionFailed,
        READCODEPLUG_FAILED,
        WRITECODEPLUG_FAILED,
        CLIENT_TYPE_HELPER_CLIENT_TYPE_NOT_ALLOWED,
        TcRespInvalidRespMessage,
        TcUpdateRejectedByTc,
        TcUpdateDeviceBusy,
        TcUpdateDeviceOffline,
        TcLicenseOperationFailed,
        TcUpdateConfigServiceFailed,
        MnisLicenseOperationFailed,
        MnisUpdateConfigServiceFailed,
        LcpVrcgwConfigUpdateFailed,
        UemLicenseOperationFailed,
        UemUpdateConfigServiceFailed,
        CmbUpdateConfigServiceFailed,
        GeneralIpAddressChangeFailed,
        GeneralNtpAddressChangeFailed
    }
}
