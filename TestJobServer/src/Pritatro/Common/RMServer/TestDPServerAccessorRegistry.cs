/*
 * StructureMap registry that makes one shared TestDPServer instance answer for four accessor and
 * job-service interfaces.
 */
using StructureMap;
using JobServiceAccessor;
using TestJobServer;

namespace Pritatro.Common.RMServer
{
    public class TestDPServerAccessorRegistry : Registry
    {
        #region Construction and Finalization
        /// <summary>
        /// Constructor
        /// </summary>
        public TestDPServerAccessorRegistry()
        {
            this.ForConcreteType<TestDPServer>().Configure.Singleton();
            // Each forward resolves its interface through the singleton registered above, so state
            // changed through one interface is seen through the others.
            this.Forward<TestDPServer, IJPServerAccessor>();
            this.Forward<TestDPServer, IDPServerAccessor>();
            this.Forward<TestDPServer, IExecutorJobService>();
            this.Forward<TestDPServer, IConfigServerAccessor>();
        }
        #endregion

    }
}
