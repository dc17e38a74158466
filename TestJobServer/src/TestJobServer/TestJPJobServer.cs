/*
 * Serves JP jobs from serialized test packages found in the nearest TestDatas folder and writes
 * each finished job's output beside its package. The constructor queues every package's input and
 * maps each job key to its file. GetJPJob dequeues a job and marks it running. FinishJPJob writes
 * the result and ends the process once nothing is queued or running. One lock guards the queue and
 * both dictionaries in these two methods. Connect sets a global connected flag and raises
 * ServerConnectEventHandler.
 */
using System;
using System.Collections.Generic;
using JobServiceAccessor;
using Pritatro.Common.CustomException;
using Pritatro.Common.CruncherModel;
using Pritatro.Executor.CommonUtility;

namespace TestJobServer
{
    public class TestJPJobServer : IJPServerAccessor, IExecutorJobService
    {

        /// <summary>
        /// Building this instance during type initialization reads the test data files once.
        /// </summary>
        private static TestJPJobServer _instance = new TestJPJobServer();
        private Dictionary<string, string> _runningJobs;
        private Queue<JPJobData> _jpJobDatas;
        /// <summary>
        /// Job key to the full path of the package file the job was read from; it names the output
        /// file.
        /// </summary>
        private Dictionary<string, string> _fileNames;

        private readonly object locker = new object();

        public TestJPJobServer()
        {
            _jpJobDatas = new Queue<JPJobData>();
            _runningJobs = new Dictionary<string, string>();
            _fileNames = new Dictionary<string, string>();
            foreach (var data in GetTestData())
            {
                _jpJobDatas.Enqueue(data);
            }
        }

        /// <summary>
        /// The key concatenates job type and radio serial number; type "A" with serial "123" gives
        /// "A123". Two packages with the same key make the Add in GetTestData throw.
        /// </summary>
        private static string GetJobKey(JPJobData data)
        {
            return data.JobType + data.JPData.Radio.SerialNumber;
        }

        public JPJobData GetJPJob()
        {
            lock (locker)
            {
                Console.WriteLine("Count is " + _jpJobDatas.Count);
                // An empty JPJobData, not null, signals that no job is left.
                if (_jpJobDatas.Count == 0)
                {
                    return new JPJobData();
                }
                try
                {
                    var jpJobData = _jpJobDatas.Dequeue();
                    var jobKey = GetJobKey(jpJobData);
                    // Storing the source path here lets RemoveJob write the output next to the
                    // input package.
                    _runningJobs.Add(jobKey, _fileNames[jobKey]);
                    return jpJobData;
                }
                catch (Exception)
                {
                    
                }
                return new JPJobData();
            }
        }


        public void FinishJPJob(JPJobData jpJobData)
        {
            lock (locker)
            {
                var jobKey = GetJobKey(jpJobData);
                // A result for a key that is not running is not written, but completion is still
                // checked.
                if (_runningJobs.ContainsKey(jobKey))
                {
                    RemoveJob(jobKey, jpJobData);
                }

                CheckJobsDone();
            }
        }

        private void RemoveJob(string jobKey, JPJobData jpJobData)
        {
            try
            {
                var testData = new JpTestDataPackage();
                testData.Output = jpJobData;
                // The output path is the package path plus ".output". Remove runs after the write,
                // so a failed write leaves the job counted as running.
                SerializationHelper.DataContract_SerializeToFile(testData, _runningJobs[jobKey] + ".output");
                _runningJobs.Remove(jobKey);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Writing the result of " + jobKey + " failed: " + ex.Message);
            }
        }

        private void CheckJobsDone()
        {
            if (_jpJobDatas.Count == 0 && _runningJobs.Count == 0)
            {
                Console.WriteLine("Test Finished. Quit.");
                // Exits the whole process with code 0 while still holding the lock.
                Environment.Exit(0);
            }
        }

        public bool Testavailble()
        {
            return true;
        }

        public bool CheckServerAvailable()
        {
            return true;
        }

        public bool Connect()
        {
            Pritatro.Common.CommonEntity.Globals.bRMServerConnected = true;
            // Connect always reports success, and subscribers receive a connected event.
            OnServerConnectEvent(this, new ServerConnectEventArgs(true));
            return true;
        }

        private List<JPJobData> GetTestData()
        {
            var list = new List<JPJobData>();
            var path = Utility.FindTestDataDir();
            if (string.IsNullOrEmpty(path))
            {
                return list;
            }
            var directory = new System.IO.DirectoryInfo(path);
            // Only top-level files whose extension equals the JpTestDataPackage type name are
            // loaded.
            foreach (var file in directory.GetFiles("*." + typeof(JpTestDataPackage).Name, System.IO.SearchOption.TopDirectoryOnly))
            {
                var jpJobData = SerializationHelper.DataContract_DeSerialize<JpTestDataPackage>(file.FullName).Input;
                _fileNames.Add(GetJobKey(jpJobData), file.FullName);
                list.Add(jpJobData);
            }
            return list;
        }

        public void JobFailed(Guid jobUuid, CommonErrorCode errorCode)
        {
            // TestJPJobServer does not implement this interface function
        }

        #region Implementation of ServerConnectEvent

        public event ServerConnectEvent ServerConnectEventHandler;
        /// <summary>
        /// Event fired when Server connect/disconnect
        /// </summary>
        private void OnServerConnectEvent(object sender, ServerConnectEventArgs args)
        {
            if (ServerConnectEventHandler != null)
            {
                ServerConnectEventHandler(sender, args);
            }
        }
        #endregion
    }
}
