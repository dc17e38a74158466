/*
 * Serves job data from serialized test packages in the test data directory, and, when an offline
 * workspace folder exists, from files in that folder that it renames to move jobs between pending
 * and executing. The constructor loads every package into a working list and a backup list, then
 * starts a thread that waits for the end of a run. Device queries, ListPendingDPJobs and
 * StartExecutingJob read or mark packages under _locker. FinishJob and JobFailed count jobs down
 * and write progress files; at zero they advance the run counter and signal the end-of-run thread,
 * which either reloads the backup for another run or exits the process. Connect starts, once each,
 * a connection monitor thread and a thread that polls the workspace for event files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Collections.Concurrent;
using Pritatro.Common.CommonConfigFiles;
using Pritatro.Common.CommonEntity;
using Pritatro.Common.CommonLog;
using Pritatro.Common.CustomException;
using Pritatro.Common.RMServer;
using Pritatro.Executor.CommonUtility;
using Pritatro.Common.CommonCore;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using Pritatro.CommonCPS.Server.EntityModel;
using Pritatro.CommonCPS.Server.EntityModel.CallBacks;
using JobServiceAccessor;

#pragma warning disable 162
#pragma warning disable 1591

namespace TestJobServer
{
    public class TestDPServer : IDPServerAccessor, IExecutorJobService
    {
        #region Members

        /// <summary>
        /// Adds a processed flag to a loaded package so that ListPendingDPJobs and
        /// StartExecutingJob do not hand it out twice in one run; the end-of-run thread clears the
        /// flag before each repeated run.
        /// </summary>
        private class DpTestData : DpTestDataPackage
        {
            public bool HasBeenProcessed { get; set; }
        }

        /// <summary>
        /// Guards the working list, the job counters and _jobUuidList; most public job methods take
        /// it, and QueryJobForDevice takes it again inside the list overload, which Monitor allows
        /// on the same thread.
        /// </summary>
        private readonly Object _locker = new Object();
        private readonly List<Package> _vaListOnServer = new List<Package>();
        /// <summary>
        /// Not readonly because the end-of-run thread replaces it with a fresh copy of
        /// _dpTestDatasBack at the start of each repeated run.
        /// </summary>
        private List<DpTestData> _dpTestDatas = new List<DpTestData>();
        /// <summary>
        /// Holds the same DpTestData objects as the first working list, not copies, so flags set
        /// during a run are still set here and must be cleared on reload.
        /// </summary>
        private readonly List<DpTestData> _dpTestDatasBack = new List<DpTestData>();
        /// <summary>
        /// Collects the job uuid of each package returned by QueryJobForDevice; the same uuid is
        /// added again on each repeated query.
        /// </summary>
        private readonly List<Guid> _jobUuidList = new List<Guid>();
        private readonly AppConfiguration _appConfiguration;

        /// <summary>
        /// Jobs still outstanding in the current run: set to the package count at load and on
        /// reload, and decremented once by each FinishJob or JobFailed call.
        /// </summary>
        private int _totalJobCount;
        /// <summary>
        /// Number of runs wanted; defaults to 1 and is changed only through SetNeedRunTimes with a
        /// positive value.
        /// </summary>
        private int _needRunTime;
        /// <summary>
        /// Zero-based index of the current run; it goes up when a run's count reaches zero, and
        /// FinishJob writes its .output files only while it is 0.
        /// </summary>
        private int _currentRunTimes;

        private Thread Thread_OneTimeEnd;
        /// <summary>
        /// Set by FinishJob or JobFailed when the outstanding count reaches zero; the end-of-run
        /// thread blocks on it.
        /// </summary>
        private readonly AutoResetEvent OneTimeEndEvent = new AutoResetEvent(false);
        private readonly String _testDirPath;

        public TestDPServer(AppConfiguration appConfiguration)
        {
            _appConfiguration = appConfiguration;
            _testDirPath = Utility.FindTestDataDir("");
            _needRunTime = 1;

            // Construction fails here instead of producing a server with no packages to serve.
            if (!Directory.Exists(_testDirPath))
                throw new DirectoryNotFoundException(_testDirPath);

            var testDirInfo = new DirectoryInfo(_testDirPath);
            // The pattern is "*." plus the package type name, so a file such as
            // job1.DpTestDataPackage in the top folder is loaded and subfolders are not searched.
            foreach (var file in testDirInfo.GetFiles(String.Concat("*.", typeof(DpTestDataPackage).Name), SearchOption.TopDirectoryOnly))
            {
                var data = GetTestData(file.FullName);
                // A single package that is not intact aborts the constructor, even if earlier
                // packages loaded fine.
                if (data.IsDataIntact)
                {
                    _totalJobCount++;
                    _dpTestDatas.Add(data);
                    _dpTestDatasBack.Add(data);
                }
                else
                {
                    throw new ArgumentException("data.IsDataIntact==false");
                }
            }
            // Only this thread starts in the constructor; the connection monitor and event
            // generator wait for the first Connect call.
            StartThread_OneTimeEnd();
        }

        #endregion

        #region >>IDPServerAccessor Members

        /// <summary>
        /// Returns one result per id, in input order, and holds the lock for the whole list so that
        /// the count check and lookup for all ids see one state; idType is not used.
        /// </summary>
        public List<DPJobQueryResult> QueryJobForDevice(DeviceIDType idType, List<String> idList)
        {
            List<DPJobQueryResult> ret = new List<DPJobQueryResult>();
            lock (_locker)
            {
                foreach (string id in idList)
                {
                    ret.Add(QueryJobForDevice(id));
                }

                return ret;
            }
        }

        /// <summary>
        /// Returns the first package with this serial number that is not yet flagged, or null; it
        /// neither removes the package nor sets its flag.
        /// </summary>
        private DpTestData PopTestDataBySerialNumber(string serialNumber)
        {
            return _dpTestDatas.Find(d => (!d.HasBeenProcessed && d.SerialNumber.Equals(serialNumber)));
        }

        /// <summary>
        /// Matches any package with this PBA uuid, flagged or not, and returns an empty array when
        /// there is none.
        /// </summary>
        private byte[] PopPbaDataByUuid(Guid pbaUuid)
        {
            var pba = _dpTestDatas.Find(d => (d.PbaUuid.Equals(pbaUuid)));
            if (pba == null)
                return new byte[0];
            return pba.XPbaData;
        }

        /// <summary>
        /// A package in the working list wins: it is flagged as processed and its stored result
        /// returned. Otherwise, in offline mode, a pending summary whose name contains the uuid is
        /// renamed to executing, for example x.PendingDP.JobSummary to x.Executing.JobSummary. The
        /// first executing result file in the workspace is then returned, whatever job it names.
        /// Null comes back when neither source yields a result.
        /// </summary>
        private JobStatusUpdateResult Pop_Executing_JobStatusUpdateResult_ByUuid(Guid jobUuid)
        {
            var data = _dpTestDatas.Find(d => ((d.JobUuid.Equals(jobUuid))));
            if (data != null)
            {
                data.HasBeenProcessed = true;
                return data.JobStatusUpdateResult;
            }

            //Offp
            if (IsOffPTesting())
            {
                DirectoryInfo offP_TestData = new DirectoryInfo(OffP.OffP_TestServerHelper.OffP_TestData_WorkSpace_Folder);

                var allPending = offP_TestData.GetFiles().Where(Test_Choose_PendingDP_JobSummary());
                var match = allPending.Where(item => item.Name.Contains(jobUuid.ToString()));
                if (match.Any())
                {
                    var jobSummaryFileInfo = match.First();
                    var newPath = Path.GetFullPath(Path.Combine(OffP.OffP_TestServerHelper.OffP_TestData_WorkSpace_Folder,
                        jobSummaryFileInfo.Name.Replace(".PendingDP", ".Executing")));
                    // FileInfo.MoveTo throws when the target exists, so an older executing copy is
                    // deleted first.
                    if (File.Exists(newPath))
                    {
                        File.Delete(newPath);
                    }

                    jobSummaryFileInfo.MoveTo(newPath);
                }

                var allFiles = offP_TestData.GetFiles().Where(Test_Choose_Executing_JobStatusUpdateResult());
                if (allFiles.Any())
                    return SerializationHelper.DataContract_DeSerialize<JobStatusUpdateResult>(allFiles.First().FullName);
            }

            return null;
        }

        /// <summary>
        /// Copies only these four members into the new object, and starts the flag at false.
        /// </summary>
        private static DpTestData GetTestData(string fileName)
        {
            var dpt = SerializationHelper.DataContract_DeSerialize<DpTestDataPackage>(fileName);
            return new DpTestData
            {
                HasBeenProcessed = false,
                JobStatusUpdateResult = dpt.JobStatusUpdateResult,
                JobSummary = dpt.JobSummary,
                XPbaData = dpt.XPbaData,
                UpdateDPJobData = dpt.UpdateDPJobData
            };
        }

        /// <summary>
        /// Counts down like FinishJob, then records the remaining count in a file named
        /// run.remaining.failed: for example, run 0 with three jobs left after this one writes
        /// 0.3.failed. The errorCode is only logged. Errors while writing or logging are swallowed,
        /// and the finally block still performs the end-of-run check.
        /// </summary>
        public void JobFailed(Guid jobUuid, CommonErrorCode errorCode)
        {
            lock (_locker)
            {
                _totalJobCount--;
                try
                {
                    SerializationHelper.DataContract_SerializeToFile(_totalJobCount, Path.Combine(_testDirPath, String.Concat(_currentRunTimes, ".", _totalJobCount, ".failed")));
                    CommonLog.Loging(String.Concat("JobFailed ", _currentRunTimes, ".", _totalJobCount, ": ", errorCode), CommonLog.LogLevel.LOG_LEVEL_ERROR);
                }
                catch (Exception)
                {
                    // ignored
                }
                finally
                {
                    // The run counter goes up before the event is set, so the end-of-run thread
                    // compares the new value; <= 0 also catches a count driven below zero.
                    if (_totalJobCount <= 0)
                    {
                        _currentRunTimes++;
                        OneTimeEndEvent.Set();
                    }
                }
            }
            Console.WriteLine(String.Concat("Remain: ", _totalJobCount));
        }

        /// <summary>
        /// Returns null rather than an empty list.
        /// </summary>
        public List<KeyValuePair<int, Int64>> ListOTAPKeyKettle()
        {
            return null;
        }

        /// <summary>
        /// Always returns the same single fixed pair.
        /// </summary>
        public List<KeyValuePair<string, string>> ListPBBPasswords()
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("LEX755", "<PBB_PASSWORD>")
            };
        }

        /// <summary>
        /// Same as Connect, so the first call also starts the two background threads.
        /// </summary>
        public Boolean Testavailble()
        {
            return Connect();
        }

        #endregion

        #region Members

        /// <summary>
        /// Created once, on the first Connect call.
        /// </summary>
        private Thread _serverConnectionMonitor;
        /// <summary>
        /// Static, so every instance of this class shares one lock around the connection flag in
        /// Globals.
        /// </summary>
        private static readonly Object LockServerConnectEvent = new Object();

        /// <summary>
        /// After starting the thread, the shared event is reset, so the monitor's wait runs its
        /// full five seconds unless some other code sets it.
        /// </summary>
        private void StartThread_ServerConnectionMonitor()
        {
            if (_serverConnectionMonitor == null)
            {
                _serverConnectionMonitor = new Thread(ServerConnectionMonitor_ThreadExecuter)
                {
                    Name = "ServerConnectionMonitor",
                    IsBackground = true,
                    Priority = ThreadPriority.Normal
                };
                _serverConnectionMonitor.Start();
                Globals.ServerConnectionMonitorEvent.Reset();
            }
        }

        /// <summary>
        /// Each pass stores the old flag, then calls CheckServerAvailable; if that returns false,
        /// Connect is called again, and the flag takes that second answer. An event is raised only
        /// on a change: null or false to true raises connected, and null or true to false raises
        /// disconnected. On the first pass, with the offline flag file present, the flag goes from
        /// null to false and a disconnected event is raised. Exceptions are logged and passed on,
        /// and the loop keeps running.
        /// </summary>
        private void ServerConnectionMonitor_ThreadExecuter(object obj)
        {
            while (true)
            {
                try
                {
                    bool? connectedOld;
                    lock (LockServerConnectEvent)
                    {
                        connectedOld = Globals.bRMServerConnected;

                        if (CheckServerAvailable())    //If already connected, no need re-connect.
                            Globals.bRMServerConnected = true;
                        else
                        {
                            Globals.bRMServerConnected = Connect();
                        }
                    }

                    if (((connectedOld == null) || (connectedOld == false)) && (Globals.bRMServerConnected == true))
                        OnServerConnectEvent(this, new ServerConnectEventArgs(true));
                    else if (((connectedOld == null) || (connectedOld == true)) && (Globals.bRMServerConnected == false))
                        OnServerConnectEvent(this, new ServerConnectEventArgs(false));
                }
                catch (Exception ex)
                {
                    CommonLog.Loging("ServerConnectionMonitor got an exception.", CommonLog.LogLevel.LOG_LEVEL_FATAL);
                    ThreadCommunicationHelper.GetInstance().RaiseThreadCommunicationEvent(ex.Message);
                }

                // Waits up to five seconds, or less if the shared event is set.
                Globals.ServerConnectionMonitorEvent.WaitOne(new TimeSpan(0, 0, 5));
            }
        }

        public Boolean CheckServerAvailable()
        {
            return Connect();
        }

        /// <summary>
        /// Starts both background threads if they are not yet running, then reports false only when
        /// the offline workspace and the offline flag file both exist. For example, with the
        /// workspace present and no flag file, it returns true.
        /// </summary>
        public Boolean Connect()
        {
            StartThread_ServerConnectionMonitor();
            StartThread_ServerEventGenerator();
            if (IsOffPTesting() && File.Exists(OffP.OffP_TestServerHelper.OfflineFlagFile))
                return false;
            return true;
        }

        /// <summary>
        /// Offline mode is tested afresh on every call, so creating or deleting the workspace
        /// folder changes behaviour while the process runs.
        /// </summary>
        private static bool IsOffPTesting()
        {
            return Directory.Exists(OffP.OffP_TestServerHelper.OffP_TestData_WorkSpace_Folder);
        }

        private Thread _threadServerEventGenerator;

        /// <summary>
        /// The null check keeps repeated Connect calls from starting a second generator thread.
        /// </summary>
        private void StartThread_ServerEventGenerator()
        {
            if (null == _threadServerEventGenerator)
            {
                _threadServerEventGenerator = new Thread(ServerEventGenerator_ThreadExecutor)
                {
                    Name = "Thread_ServerEventGenerator",
                    IsBackground = true,
                    Priority = ThreadPriority.Normal
                };
                _threadServerEventGenerator.Start();
            }
        }

        private void StartThread_OneTimeEnd()
        {
            if (null == Thread_OneTimeEnd)
            {
                Thread_OneTimeEnd = new Thread(OneTimeEnd_ThreadExecutor)
                {
                    Name = "OneTimeEnd_ThreadExecutor",
                    IsBackground = true,
                    Priority = ThreadPriority.Normal
                };
                Thread_OneTimeEnd.Start();
            }

        }

        /// <summary>
        /// After each signal, if no jobs remain it waits 15 seconds, then starts another run or
        /// ends the process. With _needRunTime at 2, the first run ends with _currentRunTimes at 1,
        /// which is below 2, so the packages are reloaded; the second run ends at 2, and the
        /// process exits with code 0.
        /// </summary>
        public void OneTimeEnd_ThreadExecutor()
        {
            while (true)
            {
                OneTimeEndEvent.WaitOne();
                if (_totalJobCount <= 0)
                {
                    Thread.Sleep(new TimeSpan(0, 0, 15));
                    // FinishJob or JobFailed advanced _currentRunTimes before signalling this
                    // thread.
                    if (_currentRunTimes < _needRunTime)
                    {
                        lock (_locker)
                        {
                            _dpTestDatas.Clear();
                            // A new list holding the same package objects as the backup, so the
                            // next run serves the same packages as the first.
                            _dpTestDatas = new List<DpTestData>(_dpTestDatasBack);
                            _totalJobCount = _dpTestDatas.Count;

                            List<JobSummary> jobSummaries = new List<JobSummary>();
                            foreach (var data in _dpTestDatas)
                            {
                                // The backup objects still carry flags from the last run, so
                                // without this reset ListPendingDPJobs would return nothing.
                                data.HasBeenProcessed = false;
                                jobSummaries.Add(data.JobSummary);
                            }
                            // Null when the list is empty, a stop command was received, or the
                            // host type is not RM_SERVER; in those cases no event is pushed and no
                            // file is written.
                            var eo = convertToIEventObject(jobSummaries);
                            if (eo != null)
                            {
                                ServerEventsManager.Instance.PushEvent(eo);
                                // Overwrites PushEvent.eventObj with the name of the job action on
                                // every repeated run.
                                SerializationHelper.DataContract_SerializeToFile(eo.jobAction.ToString(),Path.Combine(_testDirPath, "PushEvent.eventObj"));
                            }
                        }
                    }
                    else
                    {
                        Thread.Sleep(new TimeSpan(0, 0, 15));

                        Console.WriteLine("No Job Running.");
                        Console.WriteLine("Test Finished. Quit.");
                        Environment.Exit(0);
                    }
                }
                // Clears any signal raised while this pass was running, so the next pass waits for
                // a new Set.
                OneTimeEndEvent.Reset();
            }
        }

        /// <summary>
        /// Returns every unflagged package whose connection method is compatible and flags it, so a
        /// second call in the same run returns only packages not yet handed out here or started
        /// through StartExecutingJob.
        /// </summary>
        public List<JobSummary> ListPendingDPJobs(int connectionMethod)
        {
            lock (_locker)
            {
                List<JobSummary> jobSummarys = new List<JobSummary>();

                foreach (var dpData in _dpTestDatas)
                {
                    if (ConfigUtilities.IsConnTypeComptible(dpData.JobSummary.ConnectionMethod, connectionMethod) && (!dpData.HasBeenProcessed))
                    {
                        dpData.HasBeenProcessed = true;
                        jobSummarys.Add(dpData.JobSummary);
                    }
                }

                return jobSummarys;
            }
        }

        /// <summary>
        /// The result always carries the serial number and IsManagedRadio true; a JobSummary is
        /// added only while jobs remain and an unflagged package matches. The package is not
        /// flagged here, so repeated queries return the same job.
        /// </summary>
        private DPJobQueryResult QueryJobForDevice(String serialNumber)
        {
            var ret = new DPJobQueryResult { ID = serialNumber, IsManagedRadio = true };
            lock (_locker)
            {
                if (_totalJobCount <= 0)
                {
                    CommonLog.Loging(String.Concat("QueryJobForDevice _totalJobCount==", _totalJobCount), CommonLog.LogLevel.LOG_LEVEL_ERROR);
                    return ret;
                }
                DpTestData data = PopTestDataBySerialNumber(serialNumber);
                if (data != null)
                {
                    ret.JobSummary = data.JobSummary;
                    _jobUuidList.Add(data.JobSummary.JobUuid);
                }
                return ret;
            }
        }

        /// <summary>
        /// In offline mode, returns the bytes of the first workspace file with the last-PBA
        /// extension; First throws when no such file exists. Otherwise, new Guid throws on a
        /// malformed uuid string. taskType is not used.
        /// </summary>
        public byte[] DownloadLastPBA(String uuid, TaskOpType taskType)
        {
            lock (_locker)
            {
                if (IsOffPTesting())
                {
                    var offP_TestData = new DirectoryInfo(OffP.OffP_TestServerHelper.OffP_TestData_WorkSpace_Folder);
                    var lastPbaFile = offP_TestData.GetFiles().First(item => (item.Extension == TestConstants.OffP_Ext_LastPBA));
                    return File.ReadAllBytes(lastPbaFile.FullName);
                }
                return PopPbaDataByUuid(new Guid(uuid));
            }
        }

        /// <summary>
        /// Returns the shared list instance itself under the lock; pacType is not used.
        /// </summary>
        public List<Package> GetVAPacakgesList(PACType pacType)
        {
            lock (_locker)
            {
                return _vaListOnServer ?? new List<Package>();
            }
        }

        /// <summary>
        /// Counts down one job. In the first run only, it writes the submitted update data to
        /// jobUuid.DpTestDataPackage.output, and in every run it writes the remaining count to a
        /// file named run.remaining, for example 1.2 in run 1 with two jobs left. Write errors are
        /// swallowed, and the end-of-run check runs in finally as in JobFailed.
        /// </summary>
        public void FinishJob(UpdateDPJobData dpJobData)
        {
            lock (_locker)
            {
                _totalJobCount--;
                try
                {
                    var dataPackage = new DpTestDataPackage
                    {
                        UpdateDPJobData = dpJobData
                    };
                    // Limiting this to run 0 keeps the first run's outputs from being overwritten
                    // by later runs, which would use the same file names.
                    if (_currentRunTimes == 0)
                        SerializationHelper.DataContract_SerializeToFile(dataPackage,
                            Path.Combine(_testDirPath, String.Concat(dpJobData.JobUuid, ".", typeof (DpTestDataPackage).Name, ".output")));
                    SerializationHelper.DataContract_SerializeToFile(_totalJobCount,Path.Combine(_testDirPath, String.Concat(_currentRunTimes, ".", _totalJobCount)));
                    CommonLog.Loging(String.Concat("FinishJob", _currentRunTimes, ".", _totalJobCount), CommonLog.LogLevel.LOG_LEVEL_ERROR);
                }
                catch (Exception)
                {
                    // ignored
                }
                finally
                {
                    if (_totalJobCount <= 0)
                    {
                        _currentRunTimes++;
                        OneTimeEndEvent.Set();
                    }
                    Console.WriteLine(String.Concat("Remain: ", _totalJobCount));
                }
            }
        }

        /// <summary>
        /// Returns an empty result; the progress data is not stored.
        /// </summary>
        public JobStatusUpdateResult UpdateFWDLProgressJob(UpdateDPJobData dpJobData)
        {
            return new JobStatusUpdateResult();
        }

        /// <summary>
        /// Returns all Fwdl DP jobs that are in an active status (ie, non-completed results, non-cancelled, non-expired, etc)
        /// </summary>
        /// <returns></returns>
        public List<JobSummary> ListRunningFwdlDPJobs()
        {
            // Stays null, rather than empty, when the server check fails. Otherwise it collects
            // wired-compatible jobs whose first task is FWDL and whose status is one of those
            // listed; Tasks[0] throws for a job with no tasks.
            List<JobSummary> runningJobSummaries = null;
            lock (_locker)
            {
                if (CheckServerAvailable())
                {
                    runningJobSummaries = new List<JobSummary>();
                    foreach (var dpData in _dpTestDatas)
                    {
                        if (ConfigUtilities.IsConnTypeComptible(dpData.JobSummary.ConnectionMethod, (int) ConnectionMethod.WIRED) && (dpData.JobSummary.Tasks[0].TaskType == TaskType.FWDL))
                        {
                            if (dpData.JobSummary.JobStatus == JobStatus.ExecutingFWDL ||
                                dpData.JobSummary.JobStatus == JobStatus.FWDLDataSavingforModeChange ||
                                dpData.JobSummary.JobStatus == JobStatus.FWDLPostProcessing ||
                                dpData.JobSummary.JobStatus == JobStatus.FWDLPostProcessingComplete ||
                                dpData.JobSummary.JobStatus == JobStatus.FWDLPostProcessingFailed ||
                                dpData.JobSummary.JobStatus == JobStatus.FWDLPostProcessingFailedDuetoException ||
                                dpData.JobSummary.JobStatus == JobStatus.FWDLPostProcessingFailedDuetoTimedout ||
                                dpData.JobSummary.JobStatus == JobStatus.FWDLPreProcessing ||
                                dpData.JobSummary.JobStatus == JobStatus.FWDLPreProcessingComplete ||
                                dpData.JobSummary.JobStatus == JobStatus.FWDLPreProcessingFailed ||
                                dpData.JobSummary.JobStatus == JobStatus.FWDLPreProcessingFailedDuetoException ||
                                dpData.JobSummary.JobStatus == JobStatus.FWDLPreProcessingFailedDuetoTimedout)
                            {
                                runningJobSummaries.Add(dpData.JobSummary);
                            }
                        }
                    }
                }
            }

            return runningJobSummaries;
        }

        /// <summary>
        /// Every lock request succeeds, and UnlockJob below does nothing.
        /// </summary>
        public Boolean LockJob(ExecutorJobBase jobInfo)
        {
            return true;
        }

        public void UnlockJob(ExecutorJobBase jobInfo)
        {
            //Do nothing.
        }

        /// <summary>
        /// Looks up the job under the lock; autoRevertJobStatus is not used.
        /// </summary>
        public JobStatusUpdateResult StartExecutingJob(ExecutorJobBase jobInfo, bool autoRevertJobStatus = true)
        {
            lock (_locker)
            {
                return Pop_Executing_JobStatusUpdateResult_ByUuid(jobInfo.JobUuid);
            }
        }

        /// <summary>
        /// Reverses the rename done on start: an executing summary whose name contains the job uuid
        /// is renamed back to PendingDP, deleting any existing target first. It then returns the
        /// first RollbackJob result file in the workspace. Null comes back outside offline mode or
        /// when no such file exists. Unlike StartExecutingJob, it does not take _locker.
        /// </summary>
        public JobStatusUpdateResult RollbackJob(ExecutorJobBase jobInfo)
        {
            if (IsOffPTesting())
            {
                var offP_TestData = new DirectoryInfo(OffP.OffP_TestServerHelper.OffP_TestData_WorkSpace_Folder);
                var allExecutingFiles = offP_TestData.GetFiles().Where(Test_Choose_Executing_JobSummary());
                var match = allExecutingFiles.Where(item => item.Name.Contains(jobInfo.JobUuid.ToString()));
                if (match.Any())
                {
                    var jobSummaryFileInfo = match.First();
                    var newPath = Path.GetFullPath(Path.Combine(OffP.OffP_TestServerHelper.OffP_TestData_WorkSpace_Folder,
                       jobSummaryFileInfo.Name.Replace(".Executing", ".PendingDP")));
                    if (File.Exists(newPath))
                    {
                        File.Delete(newPath);
                    }

                    jobSummaryFileInfo.MoveTo(newPath);
                }

                var allFiles = offP_TestData.GetFiles().Where(Test_Choose_RollBack_JobStatusUpdateResult());
                if (allFiles.Any())
                    return SerializationHelper.DataContract_DeSerialize<JobStatusUpdateResult>(allFiles.First().FullName);
            }

            return null;
        }

        /// <summary>
        /// Returns eight zero bytes whatever the arguments.
        /// </summary>
        public byte[] DeleteCompletedTaskFromJob(Guid jobUuid, Guid taskUuid, int sessionId)
        {
            return new byte[8];
        }

        public bool CheckRadioFeatures(string radioSN, List<int> featureNames)
        {
            return true;
        }

        /// <summary>
        /// The out parameter is always null.
        /// </summary>
        public void GetLicense(string ID, out byte[] response)
        {
            response = null;
        }

        public bool PerformAutoAddDevice(AutoAddRadioRequest request)
        {
            return false;
        }

        public Guid ReplaceCVNWithOMAP(Guid cvnFileUuid)
        {
            return Guid.Empty;
        }

        /// <summary>
        /// Throws when the server check fails. Outside offline mode it returns an empty list. In
        /// offline mode it returns, in input order, each given uuid that appears in the name of a
        /// canceled ClientEventInfo file, so a uuid listed twice in the input is returned twice.
        /// </summary>
        public List<String> CheckCanceledOrRemovedJobs(List<String> downloadedStatusOffJobUuids)
        {
            if (CheckServerAvailable())
            {
                var ret = new List<String>();

                if (IsOffPTesting())
                {
                    var offP_TestData = new DirectoryInfo(OffP.OffP_TestServerHelper.OffP_TestData_WorkSpace_Folder);
                    var all = offP_TestData.GetFiles().Where(Test_Choose_Canceled_ClientEventInfo());
                    foreach (var uuid in downloadedStatusOffJobUuids)
                    {
                        var match = all.Where(item => item.Name.Contains(uuid));
                        if (match.Any())
                        {
                            ret.Add(uuid);
                        }
                    }
                }
                return ret;
            }

            throw new Exception("Not Connected to server!");
        }

        /// <summary>
        /// Inside the lock it throws when the server check fails. Outside offline mode it returns
        /// an empty list; in offline mode it deserializes every pending JobSummary file in the
        /// workspace.
        /// </summary>
        public List<JobSummary> ListWiredPendingAndSchedulingDPJob()
        {         
            lock (_locker)
            {
                if (CheckServerAvailable())
                {
                    // Outside offline testing the list is always empty.
                    if (!IsOffPTesting())
                        return new List<JobSummary>();
                    var offP_TestData = new DirectoryInfo(OffP.OffP_TestServerHelper.OffP_TestData_WorkSpace_Folder);

                    return offP_TestData.GetFiles().Where(Test_Choose_PendingDP_JobSummary()).
                        Select(file => SerializationHelper.DataContract_DeSerialize<JobSummary>(file.FullName)).ToList();
                }

            }

            throw new Exception("Not Connected to server!");
            
        }

        /// <summary>
        /// Reads jobUuid_GetJobSummaryForDP plus the JobSummary extension from the workspace
        /// directly, without first checking that offline mode is on.
        /// </summary>
        public JobSummary GetJobSummaryForDP(Guid jobUuid)
        {
            lock (_locker)
            {
                if (CheckServerAvailable())
                {
                    return SerializationHelper.DataContract_DeSerialize<JobSummary>(
                        Path.Combine(OffP.OffP_TestServerHelper.OffP_TestData_WorkSpace_Folder,
                        String.Concat(jobUuid, "_GetJobSummaryForDP",
                        TestConstants.JobSummary_Ext)));
                }
            }

            throw new Exception("Not Connected to server!");
        }

        /// <summary>
        /// Each filter requires the name to end with the type's name and to contain a status
        /// marker; for example, x.Executing.JobStatusUpdateResult passes this filter but not the
        /// RollbackJob one.
        /// </summary>
        private static Func<FileInfo, bool> Test_Choose_Executing_JobStatusUpdateResult()
        {
            return item => ((item.Name.EndsWith(typeof (JobStatusUpdateResult).Name)) &&
                            (item.Name.Contains(".Executing")));
        }

        private static Func<FileInfo, bool> Test_Choose_RollBack_JobStatusUpdateResult()
        {
            return item => ((item.Name.EndsWith(typeof(JobStatusUpdateResult).Name)) &&
                            (item.Name.Contains(".RollbackJob")));
        }

        private static Func<FileInfo, bool> Test_Choose_PendingDP_JobSummary()
        {
            return item => ((item.Name.EndsWith(typeof (JobSummary).Name)) &&
                            (item.Name.Contains(".PendingDP")));
        }

        private static Func<FileInfo, bool> Test_Choose_Canceled_ClientEventInfo()
        {
            return item => ((item.Name.EndsWith(typeof (ClientEventInfo).Name)) && (item.Name.Contains(TestConstants.OffP_Ext_Canceled)));
        }

        private static Func<FileInfo, bool> Test_Choose_Executing_JobSummary()
        {
            return item => ((item.Name.EndsWith(typeof(JobSummary).Name)) &&
                            (item.Name.Contains(".Executing")));
        }

        #endregion

        #region >>IDPServerAccessor Interface implementations
        public event ServerConnectEvent ServerConnectEventHandler;
        /// <summary>
        /// Called only from the monitor thread, so handlers run on that thread.
        /// </summary>
        private void OnServerConnectEvent(object sender, ServerConnectEventArgs args)
        {
            if (ServerConnectEventHandler != null)
                ServerConnectEventHandler(sender, args);
        }

        #endregion

        #region Events
        /// <summary>
        /// Every three seconds in offline mode, each ClientEventInfo file in the workspace is
        /// deserialized, converted and pushed. Files are not removed here, so a file is pushed
        /// again on every pass while it exists.
        /// </summary>
        public void ServerEventGenerator_ThreadExecutor()
        {
            while (true)
            {

                if (IsOffPTesting())
                {
                    var offP_TestData = new DirectoryInfo(OffP.OffP_TestServerHelper.OffP_TestData_WorkSpace_Folder);
                    var all = offP_TestData.GetFiles().Where(item => (item.Extension == OffP.OffP_TestServerHelper.OffP_Ext_ClientEventInfo));
                    foreach (var file in all)
                    {
                        var ev = SerializationHelper.DataContract_DeSerialize<ClientEventInfo>(file.FullName);
                        var eo = convertToIEventObject(ev);
                        if (eo != null)
                        {
                            ServerEventsManager.Instance.PushEvent(eo);
                        }
                    }
                }

                Thread.Sleep(new TimeSpan(0, 0, 3));

            }
        }

        /// <summary>
        /// Uses only the first event entry. Returns null when there are no entries, a stop command
        /// was received, or the host type is not RM_SERVER. Expired deletions and unlisted types
        /// keep the EventObject's default jobAction; JobWasDeleted, for example, maps to SkipIt.
        /// </summary>
        public IEventObject convertToIEventObject(ClientEventInfo e)
        {
            if (e.EventEntries != null && e.EventEntries.Count > 0 && !Globals.stopCommandReceived)
            {
                CommonLog.Loging("Received a Event from Server: " + e.EventEntries[0].EventType, CommonLog.LogLevel.LOG_LEVEL_ERROR);
                EventObject result = new EventObject(e.EventEntries[0]);
                if (_appConfiguration.ServerHostType == ServerHostType.RM_SERVER)
                {
                    switch (result.eventEntry.EventType)
                    {
                        case ClientEventType.DPJobListWasModified:
                        case ClientEventType.DPJobListWasModifiedForAutoDownload:
                        case ClientEventType.DPJobListWasModifiedForOffp:
                            result.jobAction = EventContent.ListWasModified;
                            break;
                        case ClientEventType.RMServerService_Stopped:
                            result.jobAction = EventContent.RMServer_Stopped;
                            break;
                        case ClientEventType.JobStatusWasChangedToProcessing:
                        case ClientEventType.JobStatusWasChangedToProcessingForAutoDownload:
                            result.jobAction = EventContent.StatusChangedToProcessing;
                            break;
                        case ClientEventType.JobWasDeleted:
                            result.jobAction = EventContent.SkipIt;
                            break;
                        case ClientEventType.DPJobWasDeleted_CanceledForOffp:
                            result.jobAction = EventContent.JobDeletedByUser;
                            break;
                        case ClientEventType.DPJobWasDeletedForExpired:
                            break;
                        default:
                            break;
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Wraps the summaries in a DPJobListWasModified entry, so the switch always takes the
        /// ListWasModified branch; the log shows the status of the first summary.
        /// </summary>
        public IEventObject convertToIEventObject(List<JobSummary> jobSummaries)
        {
            if (jobSummaries != null && jobSummaries.Count > 0 && !Globals.stopCommandReceived)
            {
                CommonLog.Loging("Received a Event from Server: " + jobSummaries[0].JobStatus, CommonLog.LogLevel.LOG_LEVEL_ERROR);
                EventObject e = new EventObject(new ClientEventEntry(ClientEventType.DPJobListWasModified, jobSummaries));

                if (_appConfiguration.ServerHostType == ServerHostType.RM_SERVER)
                {
                    switch (e.eventEntry.EventType)
                    {
                        case ClientEventType.DPJobListWasModified:
                        case ClientEventType.DPJobListWasModifiedForAutoDownload:
                        case ClientEventType.DPJobListWasModifiedForOffp:
                            e.jobAction = EventContent.ListWasModified;
                            break;
                        case ClientEventType.RMServerService_Stopped:
                            e.jobAction = EventContent.RMServer_Stopped;
                            break;
                        case ClientEventType.JobStatusWasChangedToProcessing:
                        case ClientEventType.JobStatusWasChangedToProcessingForAutoDownload:
                            e.jobAction = EventContent.StatusChangedToProcessing;
                            break;
                        case ClientEventType.JobWasDeleted:
                            e.jobAction = EventContent.SkipIt;
                            break;
                        case ClientEventType.DPJobWasDeleted_CanceledForOffp:
                            e.jobAction = EventContent.JobDeletedByUser;
                            break;
                        case ClientEventType.DPJobWasDeletedForExpired:
                            break;
                        default:
                            break;
                    }

                    return e;
                }
            }

            return null;
        }

        /// <summary>
        /// In offline mode, each requested name that matches a file in the storage folder is copied
        /// into a subfolder named after the job uuid; names with no match are skipped. CopyTo does
        /// not overwrite, and the subfolder must already exist. Null is returned in both branches.
        /// </summary>
        public IAsyncResult AsyncDownloadPackages(string JobUuid, KeyValuePair<String, DownlaodItemParam>[] itemlist)
        {
            if (IsOffPTesting())
            {
                DirectoryInfo directory = new DirectoryInfo(OffP.OffP_TestServerHelper.DP_Storage_Folder);
                FileInfo[] fileInfoArray = directory.GetFiles();

                foreach (var item in itemlist)
                {
                    foreach (var file in fileInfoArray)
                    {
                        if (file.Name == item.Key)
                        {
                            file.CopyTo(Path.Combine(OffP.OffP_TestServerHelper.DP_Storage_Folder, JobUuid, file.Name));
                            break;
                        }
                    }
                }

                return null;
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Zero or negative values are ignored and the previous count is kept; the end-of-run
        /// thread reads the new value when it next decides whether to start another run.
        /// </summary>
        public void SetNeedRunTimes(int times)
        {
            if (times > 0)
            {
                _needRunTime = times;
            }
        }
    }
}
