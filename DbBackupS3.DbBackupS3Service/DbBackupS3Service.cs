/*
 * Runs a Windows service that performs a scheduled database backup. OnStart reads the weekdays,
 * hour and minute from DbBackupS3.xml in the install directory. If that read succeeds, it starts a
 * thread that checks the clock every 30 seconds. When today is a chosen weekday and the hour and
 * minute match, the thread runs DumpExport and writes success or failure to the event log. The
 * schedule is read only at start, so a changed schedule takes effect only after a restart.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using DbBackupS3.BackupJob;
using ValdeFen.Data;
using log4net;
using System.Collections;

namespace DbBackupS3.DbBackupS3Service
{
    public partial class DbBackupS3Service : ServiceBase
    {
        /// <summary>
        /// Background polling thread; null when the config could not be read, so OnStop then has
        /// nothing to abort.
        /// </summary>
        private Thread _th;
        /// <summary>
        /// Weekdays whose config flag equals 1, in Sunday-to-Saturday order.
        /// </summary>
        private DayOfWeek[] _dayOfWeekList;

        /// <summary>
        /// Stays -1 until the config is read; DateTime.Hour and Minute are never negative, so -1
        /// never matches.
        /// </summary>
        private int _hour = -1;
        private int _minute = -1;
        /// <summary>
        /// Time of the previous poll; null before the first pass, so the first poll always tests
        /// the schedule.
        /// </summary>
        private DateTime? _lastCheck = null;

        public DbBackupS3Service()
        {
            InitializeComponent();

            // An empty log name places a newly created source in the Application log.
            if (!EventLog.SourceExists(this.ServiceName))
            {
                EventLog.CreateEventSource(this.ServiceName, "");
            }
            this.eventLog1.Source = this.ServiceName;
            this.eventLog1.Log = "";
        }

        protected override void OnStart(string[] args)
        {
            // The polling thread starts only if the schedule was read.
            if (GetXmlConfig())
            {
                _th = new Thread(MonitorThread);
                _th.Start();
            }
        }

        protected override void OnStop()
        {
            if (_th != null)
            {
                if (_th.IsAlive)
                {
                    _th.Abort();
                }
            }
        }

        private void MonitorThread()
        {
            // Thirty seconds is shorter than a minute, so each scheduled minute is sampled at
            // least once while no job is running.
            TimeSpan interval = new TimeSpan(0, 0, 30);

            while (true)
            {
                bool isBackupTime = false;
                bool sameMinute = false;

                DateTime now = DateTime.Now;

                // Example: schedule 02:00, checks at 02:00:10 and 02:00:40; the second sees 02:00
                // again and is skipped.
                if (_lastCheck.HasValue)
                {
                    // All fields down to the minute are compared, so the same minute on a later
                    // hour or day still counts as new.
                    if (_lastCheck.Value.Year == now.Year &&
                        _lastCheck.Value.Month == now.Month &&
                        _lastCheck.Value.Day == now.Day &&
                        _lastCheck.Value.Hour == now.Hour &&
                        _lastCheck.Value.Minute == now.Minute)
                    { sameMinute = true; }
                }

                if (!sameMinute)
                {
                    // Any one matching weekday is enough.
                    foreach (DayOfWeek dayOfWeek in _dayOfWeekList)
                    {
                        if (now.DayOfWeek == dayOfWeek && now.Hour == _hour && now.Minute == _minute)
                        {
                            isBackupTime = true;
                            break;
                        }
                    }
                }

                if (isBackupTime)
                {
                    try
                    {
                        ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

                        // The job reads the same config file itself and uses a WorkBackup folder
                        // under the install directory.
                        BackupJob.DumpExport job = new BackupJob.DumpExport(AppDomain.CurrentDomain.BaseDirectory + @"\DbBackupS3.xml", AppDomain.CurrentDomain.BaseDirectory + @"\WorkBackup", log);

                        // A false result is routed into the catch, so both failure paths write the
                        // same error entry.
                        if (job.Execute())
                        {
                            eventLog1.WriteEntry("バックアップは成功しました", EventLogEntryType.Information);
                        }
                        else { throw new Exception( ); }

                    }
                    catch
                    {
                        eventLog1.WriteEntry("バックアップは失敗しました", EventLogEntryType.Error);
                    }
                }

                // This is the time taken before the job ran. A job that runs past its minute
                // therefore does not block the next minute's check.
                _lastCheck = now;

                Thread.Sleep(interval);
            }
        }

        /// <summary>
        /// Returns true only when the first row was read; on an empty table or any exception
        /// OnStart starts no thread and the service never backs up. An exception is written to
        /// the event log.
        /// </summary>
        private bool GetXmlConfig()
        {
            try
            {
                XmlConfig xml = new XmlConfig();
                xml.GetXml(AppDomain.CurrentDomain.BaseDirectory + @"\DbBackupS3.xml");

                // Only the first row of the table is used.
                DataTable dt = xml.XmlMain;
                if (dt != null && dt.Rows.Count > 0)
                {
                    ArrayList al = new ArrayList();

                    // A weekday is enabled only when its column parses to exactly 1.
                    if (NumberUtils.ParseInt(dt.Rows[0]["Sunday"]) == 1) { al.Add(DayOfWeek.Sunday); }
                    if (NumberUtils.ParseInt(dt.Rows[0]["Monday"]) == 1) { al.Add(DayOfWeek.Monday); }
                    if (NumberUtils.ParseInt(dt.Rows[0]["Tuesday"]) == 1) { al.Add(DayOfWeek.Tuesday); }
                    if (NumberUtils.ParseInt(dt.Rows[0]["Wednesday"]) == 1) { al.Add(DayOfWeek.Wednesday); }
                    if (NumberUtils.ParseInt(dt.Rows[0]["Thursday"]) == 1) { al.Add(DayOfWeek.Thursday); }
                    if (NumberUtils.ParseInt(dt.Rows[0]["Friday"]) == 1) { al.Add(DayOfWeek.Friday); }
                    if (NumberUtils.ParseInt(dt.Rows[0]["Saturday"]) == 1) { al.Add(DayOfWeek.Saturday); }

                    // If no column is 1, the array is empty and the thread never backs up.
                    _dayOfWeekList = (DayOfWeek[])al.ToArray(typeof(DayOfWeek));
                    // Hour and minute are not range-checked; for example, an hour of 25 never
                    // matches.
                    _hour = NumberUtils.ParseInt(dt.Rows[0]["Hour"]);
                    _minute = NumberUtils.ParseInt(dt.Rows[0]["Minute"]);

                    return true;
                }
                else
                {
                    _dayOfWeekList = null;
                    _hour = -1;
                    _minute = -1;
                }
            }
            catch (Exception ex)
            {
                eventLog1.WriteEntry("設定ファイルの読込は失敗しました" + Environment.NewLine + ex.Message, EventLogEntryType.Error);
            }

            return false;
        }
    }
}
