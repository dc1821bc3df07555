/*
 * Runs the service class in process by calling ServiceBase's protected OnStart and OnStop through
 * reflection. With a schedule set for today at the current minute, it checks that a backup runs
 * and logs success to the event log. Mono's event log is sent to a temp folder so the entries can
 * be read back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using S3BackupLib;
using Xunit;

namespace DbBackupS3.Tests
{
    /// <summary>
    /// Sharing this collection with SettingTests keeps xUnit from running the two at the same time
    /// over the same settings file.
    /// </summary>
    [Collection("DbBackupS3.xml")]
    public class ServiceTests : BucketTest
    {
        [Fact]
        public void StartedServiceBacksUpAtTheScheduledMinute()
        {
            string eventDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventDir);

            // The schedule is today at this minute, as the settings app writes it.
            if (DateTime.Now.Second > 50) Thread.Sleep(10000);
            // After second 50 the test has waited 10 s, so the minute written below is still
            // current when the service checks it.
            DateTime now = DateTime.Now;
            var xml = BackupJobTests.SampleConfig(_bucket, "DbBackupS3Sample", "dbbackup", 0);
            var row = xml.XmlMain.Rows[0];
            row["Schedule"] = 1;
            // Only today's day column is 1; the other six are 0.
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                row[day.ToString()] = day == now.DayOfWeek ? 1 : 0;
            row["Hour"] = now.Hour;
            row["Minute"] = now.Minute;
            // The service reads it from its BaseDirectory + @"\DbBackupS3.xml", found under MONO_IOMAP=all.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DbBackupS3.xml");

            // Started and stopped as mono-service does.
            var service = new DbBackupS3.DbBackupS3Service.DbBackupS3Service();
            // OnStart and OnStop are protected, so reflection on ServiceBase is the only way to
            // call them here.
            MethodInfo onStart = typeof(ServiceBase).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo onStop = typeof(ServiceBase).GetMethod("OnStop", BindingFlags.NonPublic | BindingFlags.Instance);
            EventLog log = new EventLog("Application");

            // Without the settings file the start writes why no backup will run.
            File.Delete(path);
            // This first start has no file to read and only logs the failure.
            onStart.Invoke(service, new object[] { new string[0] });
            Assert.Contains(log.Entries.Cast<EventLogEntry>(), e => e.Message.StartsWith("設定ファイルの読込は失敗しました"));

            xml.SetXml(path);
            // The second start reads the file just written and schedules the backup.
            onStart.Invoke(service, new object[] { new string[0] });
            Func<bool> written = () => log.Entries.Cast<EventLogEntry>().Any(e =>
                e.Source == "DB Backup S3 Service" && e.Message.Trim() == "バックアップは成功しました");
            // Polls once a second for up to 60 s, long enough to reach the scheduled minute.
            for (int n = 0; n < 60 && !written(); n++) Thread.Sleep(1000);
            onStop.Invoke(service, null);

            Assert.True(written());
            // The backup used Generation 0, so exactly one zip of the sample is expected.
            Assert.Single(new S3BkupList(_auth).Select(_bucket, "DbBackupS3Sample").Rows);
        }
    }
}
