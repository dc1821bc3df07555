namespace DbBackupS3.DbBackupS3Service
{
    partial class DbBackupS3Service
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.eventLog1 = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).BeginInit();
            // 
            // DbBackupS3Service
            // 
            this.ServiceName = "DB Backup S3 Service";
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).EndInit();
        }

        private System.Diagnostics.EventLog eventLog1;
    }
}
