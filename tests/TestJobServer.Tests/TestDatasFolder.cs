using System;
using System.IO;
using TestJobServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TestJobServer.Tests
{
    /// <summary>
    /// Lays out an empty TestDatas folder beside TestJobServer.dll, where the servers look first,
    /// and makes that folder the current directory's too (OffP mode); removes it afterwards.
    /// </summary>
    public abstract class TestDatasFolder : IDisposable
    {
        protected readonly string Dir;

        protected TestDatasFolder()
        {
            Environment.CurrentDirectory = Path.GetDirectoryName(typeof(Utility).Assembly.Location);
            Dir = Path.Combine(Environment.CurrentDirectory, Utility.TEST_FOLDER_NAME);
            Directory.CreateDirectory(Dir);
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }
}
