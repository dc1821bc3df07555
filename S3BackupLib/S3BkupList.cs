/*
 * Lists every object in a bucket and turns each key back into a backup name and creation time, one
 * table row per matching object. The generation position must match the one used when the keys
 * were built, because GenerationUtils.FromKey splits keys by it. S3 credential errors become one
 * fixed access-failure message, and other S3 errors are rewrapped with their message only.
 */
using System;
using System.Collections.Generic;
using Amazon.S3.Model;
using S3BackupLib.Utils;
using ValdeFen.Data;

namespace S3BackupLib
{
    /// <summary>
    /// S3一覧取得用クラス
    /// </summary>
    public class S3BkupList
    {

        //========================================================================================
        //メンバ変数定義
        //========================================================================================
        /// <summary>S3認証用クラス.</summary>
        private S3BkupAuth _s3a;

        /// <summary>S3用クラス.</summary>
        private AmazonS3Utils _as3u;

        /// <summary>世代位置(デフォルトは[右])</summary>
        private S3BkupEnum.GenerationPosition _generationPosition = S3BkupEnum.GenerationPosition.Right;

        //========================================================================================
        //メソッド定義
        //========================================================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="s3a">S3認証用クラス</param>
        public S3BkupList(S3BkupAuth s3a)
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
            // Set this before Select. A position that differs from the upload side leaves names
            // unsplit and dates as DBNull.
            set { _generationPosition = value; }
        }


        /// <summary>
        /// 一覧選択処理
        /// </summary>
        /// <param name="bucket">バケット名</param>
        /// <param name="conditionName">検索用バックアップ先ファイル名</param>
        /// <returns>S3一覧</returns>
        public S3BackupLib.Model.DsS3List.S3ListDataTable Select(string bucket, string conditionName)
        {
            try
            {
                // ListObject follows truncated listings, so the whole bucket is read before any
                // filtering, even when conditionName is set.
                List<S3Object> ls3o = this._as3u.ListObject(bucket);
                // An empty bucket returns null rather than an empty table, so callers must check
                // for null; a filter that matches nothing still returns an empty table.
                if (ls3o == null || ls3o.Count <= 0) return null;
                S3BackupLib.Model.DsS3List.S3ListDataTable ret = new S3BackupLib.Model.DsS3List.S3ListDataTable();

                //==========================================================================
                // 変換テーブルへのセット
                //==========================================================================
                string name = null;
                Object dt = DBNull.Value;
                foreach (S3Object o in ls3o)
                {
                    name = null;
                    dt = DBNull.Value;
                    // When a key does not parse, FromKey leaves name as the key without its
                    // extension and dt as DBNull.
                    GenerationUtils.FromKey(this._generationPosition, o.Key, ref name, ref dt);
                    // The comparison ignores case and uses the name without stamp or extension,
                    // e.g. condition "DB" matches key "db_" + stamp + ".bak". A null or empty
                    // condition keeps every row.
                    if (string.IsNullOrEmpty(conditionName) || conditionName.ToLower() == name.ToLower())
                    {
                        System.Data.DataRow r = ret.NewRow();
                        r["Key"] = o.Key;
                        r["Name"] = name;
                        r["MakeDate"] = dt;
                        // Size is divided by 1000, so an object of 2500 bytes shows as 2.5.
                        r["Size"] = NumberUtils.ParseDecimal(o.Size) / 1000;
                        // Inserting at index 0 reverses the listing, which S3 returns in ascending
                        // key order, so rows end up in descending key order.
                        ret.Rows.InsertAt(r, 0);
                    }
                }
                return ret;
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
        /// 一覧選択処理
        /// </summary>
        /// <param name="bucket">バケット名</param>
        /// <returns>S3一覧</returns>
        public S3BackupLib.Model.DsS3List.S3ListDataTable Select(string bucket)
        {
            return this.Select(bucket, null);
        }
    }
}
