using System;
using System.IO;
using S3BackupLib;

namespace DbBackupS3.Tests
{
    /// <summary>
    /// A test against the running s3rver (AWS_ENDPOINT_URL_S3), in a bucket and a temporary folder of its own.
    /// </summary>
    public abstract class BucketTest
    {
        protected readonly S3BkupAuth _auth = new S3BkupAuth("S3RVER", "S3RVER");
        protected readonly string _bucket = "t" + Guid.NewGuid().ToString("N");
        protected readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        protected BucketTest()
        {
            new S3BkupBucket(_auth).Create(_bucket);
            Directory.CreateDirectory(_dir);
        }
    }
}
