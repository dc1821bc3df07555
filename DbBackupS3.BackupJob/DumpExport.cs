/*
 * Runs one backup. It reads the settings file into XmlConfig, empties the work folder, and dumps
 * each listed table through one ODBC connection into a UTF-8 delimited text file named after the
 * table. S3BkupObject then zips that folder, uploads it and trims older generations of the data
 * source. Export writes a header of column names followed by one line per row, and Quote wraps
 * each value and doubles the quotation mark inside it. Execute catches any exception, logs it and
 * returns false, so a failed connection or dump stops the run before anything is uploaded.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Text;
using log4net;
using S3BackupLib;
using ValdeFen.Data;

namespace DbBackupS3.BackupJob
{
    /// <summary>
    /// データソースのバックアップ実行クラス
    /// </summary>
    public class DumpExport
    {
        //========================================================================================
        //メンバ変数定義
        //========================================================================================
        /// <summary>設定ファイル名.</summary>
        private string _xmlPath;

        /// <summary>作業フォルダ.</summary>
        private string _workPath;

        /// <summary>ログ.</summary>
        private ILog _log;

        //========================================================================================
        //メソッド定義
        //========================================================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="xmlPath">設定ファイル名</param>
        /// <param name="workPath">作業フォルダ</param>
        /// <param name="log">ログ</param>
        public DumpExport(string xmlPath, string workPath, ILog log)
        {
            this._xmlPath = xmlPath;
            this._workPath = workPath;
            this._log = log;
        }

        /// <summary>
        /// バックアップ実行処理
        /// </summary>
        /// <returns>結果(true:OK/false:NG)</returns>
        public bool Execute()
        {
            try
            {
                _log.Info("バックアップを開始します");
                XmlConfig xml = new XmlConfig();
                xml.GetXml(_xmlPath);
                // Only the first XmlMain row is read. A settings file with no main row makes
                // Rows[0] throw, and Execute returns false.
                DataRow row = xml.XmlMain.Rows[0];
                string dataSource = StringUtils.Parse(row["DataSource"]);
                string bucket = StringUtils.Parse(row["Bucket"]);

                //========================================================================
                // 作業フォルダ初期化処理
                //========================================================================
                if (Directory.Exists(_workPath)) Directory.Delete(_workPath, true);
                // The folder is deleted with its contents and then recreated, so files from an
                // earlier run, or from tables no longer listed, do not reach the zip.
                Directory.CreateDirectory(_workPath);

                //========================================================================
                // テーブル出力処理
                //========================================================================
                using (OdbcConnection con = new OdbcConnection("DSN=" + dataSource
                    + ";UID=" + StringUtils.Parse(row["UserId"]) + ";PWD=" + StringUtils.Parse(row["Password"])))
                {
                    // One connection is opened here and shared by every table's export; the using
                    // block closes it before the upload starts.
                    con.Open();
                    foreach (DataRow table in xml.XmlTable.Rows)
                    {
                        string tableId = StringUtils.Parse(table["TableId"]);
                        // A separator stored as the two characters backslash and t becomes a real
                        // tab; the sample's @"\t" gives tab-delimited files. The count returned
                        // excludes the header line.
                        int count = Export(con, tableId, Path.Combine(_workPath, tableId + ".txt"),
                            StringUtils.Parse(row["Quotation"]), StringUtils.Parse(row["ColSeparator"]).Replace(@"\t", "\t"));
                        _log.Info(tableId + " : " + count + "件");
                    }
                }

                //========================================================================
                // アップロード処理
                //========================================================================
                S3BkupAuth s3a = new S3BkupAuth(StringUtils.Parse(row["AccessKeyId"]), StringUtils.Parse(row["SecretAccessKeyId"]));
                S3BkupObject s3bo = new S3BkupObject(s3a);
                s3bo.SetCreateParent(true);
                // The zip is written in the work folder's parent as <DataSource>.zip, so it sits
                // outside the folder being compressed.
                s3bo.SetCompress(true, Path.Combine(Path.GetDirectoryName(_workPath), dataSource + ".zip"));
                s3bo.Create(bucket, null, _workPath);
                // The key is made inside Create, so the newest one of this data source is logged.
                DataRow[] keys = new S3BkupList(s3a).Select(bucket, dataSource).Select(null, "Key DESC");
                // Keys of one data source differ only in their fixed-width digit stamp, so
                // descending key order puts the newest first.
                _log.Info(bucket + "/" + keys[0]["Key"] + " へアップロードしました");
                // Generation is read from the settings. Per the library tests, 0 keeps every
                // object and n keeps the n newest of this name, so three runs with Generation 2
                // leave two zips.
                s3bo.DeleteOlderGeneration(bucket, dataSource, NumberUtils.ParseInt(row["Generation"]));
                _log.Info("バックアップは成功しました");
                return true;
            }
            catch (Exception ex)
            {
                // The exception goes to the log with the message; the caller sees only false.
                _log.Error("バックアップは失敗しました", ex);
                return false;
            }
        }

        /// <summary>
        /// テーブル出力処理
        /// </summary>
        /// <returns>出力件数</returns>
        private int Export(OdbcConnection con, string tableId, string fileName, string quotation, string separator)
        {
            int count = 0;
            // SELECT * returns the columns in the table's own order, and the header and every data
            // line use that same order.
            using (OdbcCommand cmd = new OdbcCommand("SELECT * FROM " + tableId, con))
            using (OdbcDataReader reader = cmd.ExecuteReader())
            using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                string[] fields = new string[reader.FieldCount];
                // Column names in the header are quoted the same way as values.
                for (int n = 0; n < fields.Length; n++) fields[n] = Quote(reader.GetName(n), quotation);
                sw.WriteLine(string.Join(separator, fields));
                while (reader.Read())
                {
                    // A NULL is an empty field with no quotes.
                    for (int n = 0; n < fields.Length; n++)
                        fields[n] = reader.IsDBNull(n) ? "" : Quote(reader.GetValue(n).ToString(), quotation);
                    // The fields array is reused for every row because each slot is overwritten
                    // before the join.
                    sw.WriteLine(string.Join(separator, fields));
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// 囲み文字付加処理(囲み文字自体は二重にする)
        /// </summary>
        private string Quote(string value, string quotation)
        {
            // With an empty or null quotation, values are written unchanged.
            if (string.IsNullOrEmpty(quotation)) return value;
            // Example with quotation ": the value Say "hello" becomes "Say ""hello""". A tab
            // inside a value is kept as it is, inside the quotes.
            return quotation + value.Replace(quotation, quotation + quotation) + quotation;
        }
    }
}
