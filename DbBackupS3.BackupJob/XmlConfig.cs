/*
 * Holds the backup settings as a DataSet of two tables. XmlMain has one row of connection, S3 and
 * schedule values, and XmlTable has one TableId per table to back up. InitXml must run before the
 * properties or SetXml are used, because _ds is built only there; GetXml calls it itself before
 * reading. Every column is a string, so numbers put into a row are stored and read back as text.
 */
using System.Data;

namespace DbBackupS3.BackupJob
{
    /// <summary>
    /// 設定ファイル(DbBackupS3.xml)用クラス
    /// </summary>
    public class XmlConfig
    {
        //========================================================================================
        //メンバ変数定義
        //========================================================================================
        /// <summary>設定データセット.</summary>
        private DataSet _ds;

        //========================================================================================
        //メソッド定義
        //========================================================================================
        ///<summary>
        ///基本設定テーブル(1行)
        ///</summary>
        public DataTable XmlMain
        {
            // Throws until InitXml or GetXml has built _ds.
            get { return _ds.Tables["XmlMain"]; }
        }

        ///<summary>
        ///対象テーブル一覧(1テーブル1行)
        ///</summary>
        public DataTable XmlTable
        {
            get { return _ds.Tables["XmlTable"]; }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void InitXml()
        {
            // The DataSet name becomes the XML root element and the table names become the row
            // elements, so the file format depends on these names.
            _ds = new DataSet("DbBackupS3");
            DataTable main = _ds.Tables.Add("XmlMain");
            foreach (string column in new string[] {
                "Quotation", "ColSeparator", "DataSource", "UserId", "Password",
                "AccessKeyId", "SecretAccessKeyId", "Bucket", "Generation", "Schedule",
                "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday",
                "Hour", "Minute" })
            {
                main.Columns.Add(column, typeof(string));
            }
            _ds.Tables.Add("XmlTable").Columns.Add("TableId", typeof(string));
        }

        /// <summary>
        /// 読込処理
        /// </summary>
        /// <param name="path">設定ファイル名</param>
        public void GetXml(string path)
        {
            InitXml();
            // Each call starts from a new DataSet, so reading into the same XmlConfig again
            // replaces the earlier contents rather than adding rows to them.
            _ds.ReadXml(path);
        }

        /// <summary>
        /// 書込処理
        /// </summary>
        /// <param name="path">設定ファイル名</param>
        public void SetXml(string path)
        {
            // WriteXml with only a path writes the data without an inline schema; GetXml does not
            // need one because InitXml supplies it.
            _ds.WriteXml(path);
        }
    }
}
