using Pritatro.Common.Communication.CommonInterface;
using Pritatro.Common.Communication.Pba;

namespace Pritatro.Common.Communication
{
    /// <summary>
    /// Reads and writes a broadband radio over HTTP: a read opens the session with the device
    /// password and keeps it open for what the caller does next; a write ends it.
    /// </summary>
    public class PBBSequenceManager
    {
        protected HttpMessageExecutor m_HttpExecutor;

        /// <summary>
        /// executor must be an HttpMessageExecutor for the radio.
        /// </summary>
        public PBBSequenceManager(IMessageExecutor executor)
        {
            m_HttpExecutor = (HttpMessageExecutor)executor;
        }

        /// <summary>
        /// Opens the session with the password of referencePba and fills its read data and staged
        /// flag from the inventory that the radio answers with.
        /// </summary>
        public virtual PbaObject ReadDevice(PbaObject referencePba, ushort sessionID)
        {
            var session = new HttpPasswordAuthenticate(referencePba.Password);
            m_HttpExecutor.SendAndReceiveMessage(session);

            referencePba.PbbReadData = new PbbReadData(session.ResponseData.deviceInventory);
            bool staged;
            bool.TryParse(referencePba.PbbReadData.Inventory.staged, out staged);
            referencePba.IsStaged = staged;
            return referencePba;
        }

        /// <summary>
        /// Ends the session as a completed job; the manager of a radio type sends what the PBA
        /// carries before this runs.
        /// </summary>
        public virtual PbaObject WriteDevice(PbaObject pbaObject, ushort sessionID, string pcrNewPassword, bool hostedDepotOperation)
        {
            m_HttpExecutor.SendAndReceiveMessage(new HttpTerminateSession((int)TerminationReasonCode.JobComplete, "Write complete"));
            return pbaObject;
        }
    }
}
