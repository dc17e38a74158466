/*
 * Reason codes for ending a session and for factory reset; both enums start at 10, so their values
 * overlap.
 */
namespace Pritatro.Common.Communication
{
    public enum TerminationReasonCode
    {
        JobComplete = 10,
        SessionAbort = 11,
        InactivityTimerExpired = 12,
        FactoryReset = 13,
        HaveNoJob = 14
    }

    public enum FactoryResetReasonCode
    {
        AdminFactoryReset = 10,
    }

}
