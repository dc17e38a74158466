using System;
using Pritatro.Common.CustomException;

namespace JobServiceAccessor
{
    /// <summary>
    /// What every executor, DP or JP, asks of the server: the connection and failed jobs.
    /// </summary>
    public interface IExecutorJobService
    {
        bool Connect();

        bool CheckServerAvailable();

        bool Testavailble();

        void JobFailed(Guid jobUuid, CommonErrorCode errorCode);

        /// <summary>
        /// Raised when the server connects or disconnects.
        /// </summary>
        event ServerConnectEvent ServerConnectEventHandler;
    }
}
