/*
 * Tests S3BackupLib's object, list and bucket classes against the local S3 endpoint, each in its
 * own bucket. They cover the generation key on either side of the name, zipping and unzipping a
 * folder tree, and how Select filters, parses names, dates and sizes, and pages past 1000 keys.
 * They also cover how DeleteOlderGeneration counts generations and what message a failure gives.
 */
using System;
using System.IO;
using System.Linq;
using Amazon.S3.Model;
using S3BackupLib;
using Xunit;

namespace DbBackupS3.Tests
{
    /// <summary>
    /// S3BackupLib against the running s3rver.
    /// </summary>
    public class S3BackupLibTests : BucketTest
    {
        private string Upload(string name, int size)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, new string('x', size));
            // Uploads the single file without compression; each call makes a new key, since three
            // uploads of gen.txt give three objects.
            new S3BkupObject(_auth).Create(_bucket, null, path);
            return path;
        }

        private S3BackupLib.Model.DsS3List.S3ListDataTable Select(string name)
        {
            return new S3BkupList(_auth).Select(_bucket, name);
        }

        [Theory]
        [InlineData(S3BkupEnum.GenerationPosition.Right, @"^data_\d{17}\.zip$")]
        [InlineData(S3BkupEnum.GenerationPosition.Left, @"^\d{17}_data\.zip$")]
        public void CreateZipsTheFolderUnderAGenerationKeyAndGetUnzipsIt(S3BkupEnum.GenerationPosition position, string keyPattern)
        {
            string src = Path.Combine(_dir, "src");
            // A subfolder checks that nested paths survive the zip and unzip.
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "a.txt"), "山田\t\"太郎\"");
            File.WriteAllText(Path.Combine(src, "sub", "b.txt"), "b");
            S3BkupObject obj = new S3BkupObject(_auth);
            obj.GenerationPosition = position;
            obj.SetCompress(true, Path.Combine(_dir, "data.zip"));
            obj.Create(_bucket, null, src);

            S3BkupList list = new S3BkupList(_auth);
            // The list must use the same position as the upload to split the key into name and
            // stamp.
            list.GenerationPosition = position;
            var rows = list.Select(_bucket, "data");
            Assert.Single(rows.Rows);
            string key = (string)rows.Rows[0]["Key"];
            Assert.Matches(keyPattern, key);
            // The temporary zip is removed once the upload is done.
            Assert.False(File.Exists(Path.Combine(_dir, "data.zip")));

            string dest = Path.Combine(_dir, "dest");
            obj.Get(_bucket, key, dest);
            // The tab and quotes in the UTF-8 text come back unchanged.
            Assert.Equal("山田\t\"太郎\"", File.ReadAllText(Path.Combine(dest, "a.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(dest, "sub", "b.txt")));

            // A download that cannot be written to the end fails.
            Assert.Throws<IOException>(() => new S3BkupObject(_auth).Get(_bucket, key, "/dev/full"));
        }

        [Fact]
        public void SelectFiltersByNameAndParsesTheKey()
        {
            Upload("report.csv", 2500);
            Upload("other.csv", 10);
            // A key with no generation stamp, put straight through the S3 client.
            _auth.S3Client.PutObject(new PutObjectRequest { BucketName = _bucket, Key = "plain.txt", ContentBody = "p", UseChunkEncoding = false });

            // The upper-case filter still finds report, so name matching ignores case.
            var rows = Select("REPORT");
            Assert.Single(rows.Rows);
            Assert.Equal("report", rows.Rows[0]["Name"]);
            Assert.Equal(DateTime.Today, ((DateTime)rows.Rows[0]["MakeDate"]).Date);
            // Size is in thousands of bytes: 2500 bytes gives 2.5.
            Assert.Equal(2.5m, rows.Rows[0]["Size"]);

            rows = Select("plain");
            Assert.Single(rows.Rows);
            Assert.Equal("plain.txt", rows.Rows[0]["Key"]);
            Assert.Equal(DBNull.Value, rows.Rows[0]["MakeDate"]);
            // With a null name all three keys are listed, including the plain one.
            Assert.Equal(3, Select(null).Rows.Count);

            // A listing longer than one page of 1000 keys is read to its end.
            for (int n = 0; n < 1000; n++)
                _auth.S3Client.PutObject(new PutObjectRequest { BucketName = _bucket, Key = "page" + n, ContentBody = "p", UseChunkEncoding = false });
            // 1000 more keys plus the earlier 3 give 1003, so a later page was read.
            Assert.Equal(1003, Select(null).Rows.Count);
        }

        [Fact]
        public void DeleteOlderGenerationKeepsTheNewest()
        {
            for (int n = 0; n < 3; n++) Upload("gen.txt", 1);
            var before = Select("gen").Select(null, "Key DESC");

            // Zero keeps every generation.
            new S3BkupObject(_auth).DeleteOlderGeneration(_bucket, "gen", 0);
            Assert.Equal(3, Select("gen").Rows.Count);

            // A limit of 2 keeps the two largest keys, which are the newest.
            new S3BkupObject(_auth).DeleteOlderGeneration(_bucket, "gen", 2);
            var after = Select("gen").Select(null, "Key DESC");
            Assert.Equal(2, after.Length);
            Assert.Equal(before[0]["Key"], after[0]["Key"]);
            Assert.Equal(before[1]["Key"], after[1]["Key"]);

            // With no name every key counts, and the newest is kept whatever its name.
            Upload("a.txt", 1);
            // With a null name and a limit of 1, only the newest key of all, a.txt, stays.
            new S3BkupObject(_auth).DeleteOlderGeneration(_bucket, null, 1);
            Assert.Equal("a", Assert.Single(Select(null).Rows.Cast<System.Data.DataRow>())["Name"]);
        }

        [Fact]
        public void DeleteRemovesTheObjectAndANewBucketLists()
        {
            Upload("one.txt", 1);
            Upload("two.txt", 1);
            new S3BkupObject(_auth).Delete(_bucket, (string)Select("one").Rows[0]["Key"]);
            // Bucket Delete takes a bucket/key path and removes that one object.
            new S3BkupBucket(_auth).Delete(_bucket + "/" + Select("two").Rows[0]["Key"]);
            Assert.Null(Select(null));
        }

        [Fact]
        public void RejectedKeysGiveTheFixedMessageAndOtherErrorsTheServers()
        {
            // Rejected credentials give this fixed message, while other errors pass the server's
            // own message through.
            S3BkupList wrong = new S3BkupList(new S3BkupAuth("WRONG", "WRONG"));
            Assert.Equal("AWS（Amazon Web Service）へのアクセスに失敗しました",
                Assert.Throws<Exception>(() => wrong.Select(_bucket)).Message);
            Assert.Equal("The specified bucket does not exist",
                Assert.Throws<Exception>(() => new S3BkupList(_auth).Select("no-such-bucket")).Message);
        }
    }
}
