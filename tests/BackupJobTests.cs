/*
 * Integration tests that write settings to a temporary file and run DumpExport end to end against
 * the DbBackupS3Sample ODBC source and the local S3 endpoint, each in the fresh bucket and folder
 * BucketTest makes. SampleConfig is also the shared settings fixture for the service and
 * settings-app tests. The tests cover the XML round trip, the zip key form and file contents, the
 * generation limit, and that a failed connection uploads nothing.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DbBackupS3.BackupJob;
using log4net;
using S3BackupLib;
using Xunit;

namespace DbBackupS3.Tests
{
    /// <summary>
    /// XmlConfig, and DumpExport against DbBackupS3Sample and the running s3rver.
    /// </summary>
    public class BackupJobTests : BucketTest
    {
        /// <summary>Settings for the sample data source, as MainForm writes them.</summary>
        internal static XmlConfig SampleConfig(string bucket, string dataSource, string password, int generation)
        {
            // InitXml is needed here because the rows are built directly rather than read from a
            // file.
            XmlConfig xml = new XmlConfig();
            xml.InitXml();
            DataRow row = xml.XmlMain.NewRow();
            row["Quotation"] = "\"";
            row["ColSeparator"] = @"\t";
            row["DataSource"] = dataSource;
            row["UserId"] = "dbbackup";
            row["Password"] = password;
            row["AccessKeyId"] = "S3RVER";
            row["SecretAccessKeyId"] = "S3RVER";
            row["Bucket"] = bucket;
            // The column is a string, so the int is stored as its text, for example "3".
            row["Generation"] = generation;
            xml.XmlMain.Rows.Add(row);
            // A single value fills the table's only column, TableId.
            xml.XmlTable.Rows.Add("customer");
            xml.XmlTable.Rows.Add("product");
            return xml;
        }

        private bool Run(string dataSource, string password, int generation)
        {
            string path = Path.Combine(_dir, "DbBackupS3.xml");
            SampleConfig(_bucket, dataSource, password, generation).SetXml(path);
            // The work folder is inside _dir, so DumpExport writes its zip into _dir beside it.
            return new DumpExport(path, Path.Combine(_dir, "WorkBackup"), LogManager.GetLogger(typeof(BackupJobTests))).Execute();
        }

        private S3BackupLib.Model.DsS3List.S3ListDataTable Objects()
        {
            // With no name every object in the bucket is listed.
            return new S3BkupList(_auth).Select(_bucket);
        }

        [Fact]
        public void XmlConfigReadsBackWhatItWrote()
        {
            string path = Path.Combine(_dir, "DbBackupS3.xml");
            XmlConfig written = SampleConfig("dbbackup", "DbBackupS3Sample", "dbbackup", 3);
            // Hour is set so that a schedule column SampleConfig leaves empty is also checked in
            // the round trip.
            written.XmlMain.Rows[0]["Hour"] = 23;
            written.SetXml(path);

            XmlConfig read = new XmlConfig();
            read.GetXml(path);
            Assert.Equal(written.XmlMain.Rows[0].ItemArray, read.XmlMain.Rows[0].ItemArray);
            Assert.Equal(new object[] { "customer" }, read.XmlTable.Rows[0].ItemArray);
            Assert.Equal(new object[] { "product" }, read.XmlTable.Rows[1].ItemArray);
            Assert.Equal(2, read.XmlTable.Rows.Count);
        }

        [Fact]
        public void ExecuteUploadsEachTableAsTextInOneZip()
        {
            // Generation 0 keeps every object, so the single object expected is this run's zip.
            Assert.True(Run("DbBackupS3Sample", "dbbackup", 0));
            var objects = Objects();
            Assert.Single(objects.Rows);
            string key = (string)objects.Rows[0]["Key"];
            Assert.Matches(@"^DbBackupS3Sample_\d{17}\.zip$", key);

            string dest = Path.Combine(_dir, "restored");
            S3BkupObject s3bo = new S3BkupObject(_auth);
            // With compression on, Get downloads into this temporary zip and unpacks it into dest.
            s3bo.SetCompress(true, Path.Combine(_dir, "get.zip"));
            s3bo.Get(_bucket, key, dest);
            Assert.Equal(new[] { "customer.txt", "product.txt" },
                Directory.GetFiles(dest).Select(Path.GetFileName).OrderBy(f => f));
            string[] customer = File.ReadAllLines(Path.Combine(dest, "customer.txt"));
            // The header holds the column names, each quoted.
            Assert.Equal("\"id\"\t\"name\"\t\"note\"", customer[0]);
            Assert.Contains("\"1\"\t\"山田 太郎\"\t\"tab\tinside\"", customer);
            // The inner quotes are doubled, and the NULL note is an empty unquoted last field, so
            // the line ends with the separator.
            Assert.Contains("\"2\"\t\"Say \"\"hello\"\"\"\t", customer);
            // Four lines: one header and three data rows.
            Assert.Equal(4, customer.Length);
            // The empty field between the tabs is a NULL middle column.
            Assert.Contains("\"B02\"\t\t\"300\"", File.ReadAllLines(Path.Combine(dest, "product.txt")));
        }

        [Fact]
        public void ExecuteKeepsTheGenerationCount()
        {
            // Three runs with Generation 2 must leave the two newest zips.
            for (int n = 0; n < 3; n++) Assert.True(Run("DbBackupS3Sample", "dbbackup", 2));
            Assert.Equal(2, Objects().Rows.Count);
        }

        [Fact]
        public void ExecuteFailsWithoutUploadOnABadDataSource()
        {
            // A wrong password fails when the connection opens, and an unknown DSN fails the same
            // way.
            Assert.False(Run("DbBackupS3Sample", "wrong", 0));
            Assert.False(Run("NoSuchDsn", "dbbackup", 0));
            // Select returns null for a bucket with no objects, so nothing was uploaded.
            Assert.Null(Objects());
        }
    }
}
