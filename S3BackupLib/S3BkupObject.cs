/*
 * Uploads and downloads backups on S3 with optional zip compression and a timestamp built into
 * each key, and deletes old generations. Settings kept in fields (create-parent flag, compression
 * flag with its temporary zip name, generation position) must be set before Get, Create or
 * DeleteOlderGeneration and apply to every later call. With compression on, the zip file sits
 * between the local path and S3 and is deleted afterwards. Pruning reads the listing through
 * S3BkupList with the same generation position.
 */
using System;
using S3BackupLib.Utils;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace S3BackupLib
{
    /// <summary>
    /// S3オブジェクト操作クラス
    /// </summary>
    public class S3BkupObject
    {
        //========================================================================================
        //メンバ変数定義
        //========================================================================================
        /// <summary>S3認証用クラス.</summary>
        private S3BkupAuth _s3a;

        /// <summary>S3用クラス.</summary>
        private AmazonS3Utils _as3u;

        /// <summary>親ディレクトリ自動作成指定.</summary>
        private bool _createParent;

        /// <summary>圧縮指定(デフォルトはfalse).</summary>
        private bool _compress = false;

        /// <summary>圧縮ファイル名(デフォルトはnull).</summary>
        private string _compressName = null;

        /// <summary>世代位置(デフォルトは[右])</summary>
        private S3BkupEnum.GenerationPosition _generationPosition = S3BkupEnum.GenerationPosition.Right;

        //========================================================================================
        //メソッド定義
        //========================================================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="s3a">S3認証用クラス</param>
        public S3BkupObject(S3BkupAuth s3a)
        {
            this._s3a = s3a;
            this._as3u = new AmazonS3Utils(s3a.S3Client);
        }

        ///<summary>
        ///セット処理
        ///</summary>
        public S3BkupEnum.GenerationPosition GenerationPosition
        {
            get { return _generationPosition; }
            // Create uses this position to build keys and DeleteOlderGeneration uses it to parse
            // them. If it changes between the two, existing keys no longer yield dates.
            set { _generationPosition = value; }
        }

        ///<summary>
        ///ディレクトリ自動作成指定セット処理
        ///</summary>
        public void SetCreateParent(bool createParent)
        {
            // Only Create reads this flag; it makes each leading segment of the bucket argument
            // get created as a bucket.
            this._createParent = createParent;
        }

        ///<summary>
        ///圧縮指定セット処理
        ///</summary>
        public void SetCompress(bool compress, string compressName)
        {
            if (compress)
            {
                // Turning compression on needs a zip path, because Get and Create both write the
                // archive there and then delete it. Turning it off clears the name.
                if (string.IsNullOrEmpty(compressName)) throw new Exception("compressNameが正しく設定されていません");
                this._compress = true;
                this._compressName = compressName;
            }
            else
            {
                this._compress = false;
                this._compressName = null;
            }
        }

        /// <summary>
        /// 取得処理
        /// </summary>
        /// <param name="bucket">バケット名</param>
        /// <param name="key">キー</param>
        /// <param name="fileName">ファイル名</param>
        public void Get(string bucket, string key, string fileName)
        {
            // With compression on, the object is written to the zip path instead of fileName, and
            // fileName then serves as the directory the archive is extracted into.
            try
            {
                //========================================================================
                // Download実行処理
                //========================================================================
                this._as3u.GetObject(
                    bucket,
                    key,
                    _compress ? _compressName : fileName
                );

                //========================================================================
                // 解凍処理
                //========================================================================
                if (_compress)
                {
                    FastZip fastZip = new FastZip();
                    // Extraction reads the zip that GetObject just wrote, so the download has to
                    // finish first.
                    fastZip.ExtractZip(_compressName, fileName, null);
                }
            }
            catch (Amazon.S3.AmazonS3Exception amex)
            {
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
            catch
            {
                // Any other exception, including zip and file errors, is rethrown unchanged.
                throw;
            }
            finally
            {
                try
                {
                    // The zip is removed after success and failure alike. Errors from deleting it
                    // are swallowed so they cannot replace the original exception.
                    if (_compress) File.Delete(_compressName);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// バックアップ実行処理
        /// </summary>
        /// <param name="bucket">バケット名</param>
        /// <param name="key">キー</param>
        /// <param name="fileName">ファイル名</param>
        public void Create(string bucket, string key, string fileName)
        {
            try
            {
                //========================================================================
                // 親ディレクトリ自動作成実行処理
                //========================================================================
                if (_createParent)
                {
                    // The bucket is treated as a slash path. For "root/sub/leaf" this creates
                    // "root" and then "root/sub", but not "root/sub/leaf" itself; with a single
                    // segment nothing is created.
                    S3PathUtils spu = new S3PathUtils(bucket);
                    string[] buckets = spu.SeparatePath();
                    if (buckets.Length >= 2)
                    {
                        string parentName = "";
                        for (int n = 0; n < buckets.Length - 1; n++)
                        {
                            if (!string.IsNullOrEmpty(parentName)) parentName += "/";
                            parentName += buckets[n];
                            this._as3u.CreateBucket(parentName);
                        }
                    }
                }

                //========================================================================
                // 圧縮前処理
                //========================================================================
                string cfileName = fileName;
                if (_compress)
                {
                    FastZip fz = new FastZip();
                    // With compression, fileName is zipped recursively as a source directory into
                    // the zip path, and that zip is what gets uploaded.
                    fz.CreateZip(_compressName, fileName, true, null);
                    // From here cfileName names the upload. ToKey then overwrites key with that
                    // file's name plus a timestamp, e.g. a zip "bk.zip" with Right gives "bk_" +
                    // 17-digit stamp + ".zip", so the key passed in does not reach S3.
                    cfileName = _compressName;
                }

                //========================================================================
                // キー作成処理
                //========================================================================
                GenerationUtils.ToKey(_generationPosition, cfileName, DateTime.Now, ref key);

                //========================================================================
                // アップロード実行処理
                //========================================================================
                this._as3u.CreateObject(
                    bucket,
                    key,
                    cfileName
                );
            }
            catch (Amazon.S3.AmazonS3Exception amex)
            {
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
            catch
            {
                throw;
            }
            finally
            {
                try
                {
                    if (_compress) File.Delete(_compressName);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// オブジェクト削除処理
        /// </summary>
        /// <param name="bucket">バケット名</param>
        /// <param name="key">キー</param>
        public void Delete(string bucket, string key)
        {
            try
            {
                // Bucket and key are given separately here, whereas S3BkupBucket.Delete splits
                // them from one path.
                this._as3u.DeleteObject(bucket, key);
            }
            catch (Amazon.S3.AmazonS3Exception amex)
            {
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
        /// オブジェクト世代削除処理
        /// </summary>
        /// <param name="bucket">バケット名</param>
        /// <param name="conditionName">バックアップ先ファイル名</param>
        /// <param name="generationCount">世代数(0以下の場合は削除処理は実行しない)</param>
        public void DeleteOlderGeneration(string bucket, string conditionName, int generationCount)
        {
            // generationCount is how many of the newest backups to keep; zero or less keeps
            // everything.
            if (generationCount <= 0) return;

            S3BkupList s3bl = new S3BkupList(this._s3a);
            // The listing must parse keys with the position they were built with; otherwise dates
            // stay DBNull and the sort cannot order them.
            s3bl.GenerationPosition = this._generationPosition;
            S3BackupLib.Model.DsS3List.S3ListDataTable dts3 =
                    s3bl.Select(bucket, conditionName);
            // Select returns null for an empty bucket and an empty table when nothing matches;
            // both cases end here.
            if (dts3 == null || dts3.Rows.Count <= 0) return;

            // The newest first, by the date parsed from each key in either position.
            System.Data.DataRow[] rs3 = dts3.Select(null, "MakeDate DESC");
            // Fewer rows than the keep count means nothing is over the limit. An equal count
            // passes this check, but the loop below then deletes nothing.
            if (rs3 == null || rs3.Length < generationCount) return;

            try
            {
                // Rows from index generationCount onward are the older ones: with 3 kept and 5
                // rows, indexes 3 and 4 are deleted. Rows whose date did not parse hold DBNull,
                // which sorts after every date in descending order, so they are deleted first.
                for (int n = generationCount; n < rs3.Length; n++)
                {
                    // A failure stops the loop. Later old generations stay in place, and those
                    // already deleted stay deleted.
                    this._as3u.DeleteObject(bucket, ValdeFen.Data.StringUtils.Parse(rs3[n]["Key"]));
                }
            }
            catch (Amazon.S3.AmazonS3Exception amex)
            {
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
    }
}
