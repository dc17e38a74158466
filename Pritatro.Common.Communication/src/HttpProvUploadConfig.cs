/*
 * Uploads several config files in one multipart/form-data POST to config. Each dictionary entry
 * becomes one octet-stream part named after its key. The config service's own status codes are
 * mapped to specific CommonException error codes through the overridden status handler, which
 * base.HandleResponse calls.
 */
using Pritatro.Common.CustomException;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Pritatro.Common.Communication
{
    public class HttpProvUploadConfig : HttpMessageBase
    {
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public HttpProvUploadConfig(Dictionary<string, Stream> configFiles) :
             base(System.Net.Http.HttpMethod.Post, HttpWrapperConstants.ProvConfig)
        {
            var content = new MultipartFormDataContent();

            // Dictionary enumeration order sets the order of the parts, and an empty dictionary
            // sends a multipart body with no parts. Each stream is read only when the request
            // content is serialized, so callers must keep it open and positioned at its data until
            // then.
            foreach (var keyValuePair in configFiles)
            {
                var fileName = keyValuePair.Key;
                var streamContent = new StreamContent(keyValuePair.Value);
                streamContent.Headers.ContentType = new MediaTypeHeaderValue(HttpWrapperContentTypes.OctetStream);
                // The key is wrapped in double quotes and passed as both the field name and the
                // file name, e.g. key cfg.xml is passed as "cfg.xml" including the quote
                // characters.
                var quoteName = "\"" + fileName + "\"";
                content.Add(streamContent, quoteName , quoteName );
            }


            RequestMessage.Content = content;
        }


        /// <summary>
        /// Every mapped code is in the 4xx range and would fail IsSuccessStatusCode anyway; the
        /// switch only chooses a more specific error code and message. Unmapped codes go to the
        /// base check, which accepts 200–299 and throws TcRespInvalidRespMessage for anything else,
        /// e.g. 500.
        /// </summary>
        protected override void HandleResponseStatusCode(HttpResponseMessage response)
        {
            switch ((int)response.StatusCode)
            {
                case 419:
                    throw new CommonException(CommonErrorCode.TcUpdateRejectedByTc,
                        "Configuration failed. Config service rejected invalid files.");
                case 421:
                    throw new CommonException(CommonErrorCode.TcUpdateDeviceBusy,
                        "Configuration failed. Config service is busy.");
                case 461:
                    throw new CommonException(CommonErrorCode.TcLicenseOperationFailed,
                        "TC license Operation failed.");
                case 462:
                    throw new CommonException(CommonErrorCode.TcUpdateConfigServiceFailed,
                        "TC config update failed.");
                case 463:
                    throw new CommonException(CommonErrorCode.TcUpdateDeviceOffline,
                        "Connect to TC failure.");
                case 471:
                    throw new CommonException(CommonErrorCode.MnisLicenseOperationFailed,
                        "MNIS license operation failed.");
                case 472:
                    throw new CommonException(CommonErrorCode.MnisUpdateConfigServiceFailed,
                        "MNIS config update failed.");
                case 475:
                    throw new CommonException(CommonErrorCode.LcpVrcgwConfigUpdateFailed,
                        "LCP VRCGW config update failed.");
                case 481:
                    throw new CommonException(CommonErrorCode.UemLicenseOperationFailed,
                        "UEM license operation failed.");
                case 482:
                    throw new CommonException(CommonErrorCode.UemUpdateConfigServiceFailed,
                        "UEM config update failed (FUTURE).");
                case 487:
                    throw new CommonException(CommonErrorCode.CmbUpdateConfigServiceFailed,
                        "CMB config update failed.");
                case 491:
                    throw new CommonException(CommonErrorCode.GeneralIpAddressChangeFailed,
                        "IP address change failed.");
                case 492:
                    throw new CommonException(CommonErrorCode.GeneralNtpAddressChangeFailed,
                        "NTP address change failure.");
                default:
                    base.HandleResponseStatusCode(response);
                    return;
            }
        }

    }
}
