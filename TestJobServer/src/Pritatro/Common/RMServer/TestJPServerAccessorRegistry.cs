/*
 * Does the same wiring as the DP registry, but with TestJPJobServer: one container-wide instance
 * serves all four interfaces.
 */
using StructureMap;
using JobServiceAccessor;
using TestJobServer;

namespace Pritatro.Common.RMServer
{
	public class TestJPServerAccessorRegistry : Registry
	{
		#region Construction and Finalization
		/// <summary>
		/// Constructor
		/// </summary>
		public TestJPServerAccessorRegistry()
		{
			this.ForConcreteType<TestJPJobServer>().Configure.Singleton();
			// These forwards rely on the singleton setting above; without it, each interface could
			// resolve to a separate TestJPJobServer.
			this.Forward<TestJPJobServer, IJPServerAccessor>();
			this.Forward<TestJPJobServer, IDPServerAccessor>();
			this.Forward<TestJPJobServer, IExecutorJobService>();
			this.Forward<TestJPJobServer, IConfigServerAccessor>();
		}
		#endregion

	}
}
