/*
 * Creates buckets and deletes objects on S3 through one AmazonS3Utils built from the client held
 * by the given S3BkupAuth. Create turns the three S3 credential error codes into one fixed
 * access-failure message. Delete splits a combined bucket/key path before deleting.
 */
using System;
using Amazon.S3;
using Amazon.S3.Model;
using S3BackupLib.Utils;

namespace S3BackupLib
{
    /// <summary>
    /// S3バケット操作クラス
    /// </summary>
    public class S3BkupBucket
    {
        //========================================================================================
        //メンバ変数定義
        //========================================================================================
        /// <summary>S3認証用クラス.</summary>
        private S3BkupAuth _s3a;

        /// <summary>S3用クラス.</summary>
        private AmazonS3Utils _as3u;
        //========================================================================================
        //メソッド定義
        //========================================================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="s3a">S3認証用クラス</param>
        public S3BkupBucket(S3BkupAuth s3a)
        {
            this._s3a = s3a;
            // The helper wraps s3a.S3Client, so a null s3a throws here, and every call below goes
            // through that one client.
            this._as3u = new AmazonS3Utils(s3a.S3Client);
        }

        ///<summary>
        ///バケット作成処理
        ///</summary>
        ///<param name="bucket">バケット名</param>
        public void Create(string bucket)
        {
            try
            {
                this._as3u.CreateBucket(bucket);
            }

            catch (Amazon.S3.AmazonS3Exception amex)
            {
                // InvalidAccessKeyId, InvalidSecurity and SignatureDoesNotMatch are credential or
                // signature errors, so callers get one fixed message instead of the S3 text; any
                // other S3 error becomes a plain Exception carrying only its message.
                if (amex.ErrorCode == "InvalidAccessKeyId"
                    || amex.ErrorCode == "InvalidSecurity"
                    || amex.ErrorCode == "SignatureDoesNotMatch")
                {
                    throw new Exception("AWS（Amazon Web Service）へのアクセスに失敗しました");
                }
                else
                {
                    throw new Exception(amex.Message);
                }
            }
        }

        /// <summary>
        /// オブジェクト削除処理
        /// </summary>
        /// <param name="path">S3 Path(バケット名/キー)</param>
        public void Delete(string path)
        {
            try
            {
                // The part after the last slash is deleted as the key.
                S3PathUtils spu = new S3PathUtils(path);
                // For "/backup/db/a.zip" the trimmed path gives bucket "backup/db" and key
                // "a.zip". A path with no slash makes GetBucket throw a non-S3 exception, which
                // passes through unwrapped.
                this._as3u.DeleteObject(spu.GetBucket(), spu.GetKey());
           }
            catch (Amazon.S3.AmazonS3Exception amex)
            {
                throw new Exception(amex.Message);
            }
        }
    }
}
