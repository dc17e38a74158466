using Pritatro.Common.CruncherModel;

namespace JobServiceAccessor
{
    /// <summary>
    /// Jobs of the JP (cruncher) executor.
    /// </summary>
    public interface IJPServerAccessor
    {
        /// <summary>
        /// The next job; an empty JPJobData when none is left.
        /// </summary>
        JPJobData GetJPJob();

        void FinishJPJob(JPJobData jpJobData);
    }
}
