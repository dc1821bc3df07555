using System.ServiceProcess;

// log4net reads its configuration from DbBackupS3Service.exe.config at start.
[assembly: log4net.Config.XmlConfigurator]

namespace DbBackupS3.DbBackupS3Service
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        static void Main()
        {
            // One service hosted in this process; Run blocks until it stops.
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
            { 
                new DbBackupS3Service() 
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
