using System;
using System.Data;

namespace S3BackupLib.Model
{
    /// <summary>
    /// S3一覧用データセット
    /// </summary>
    public class DsS3List : DataSet
    {
        /// <summary>
        /// S3一覧テーブル
        /// </summary>
        public class S3ListDataTable : DataTable
        {
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public S3ListDataTable() : base("S3List")
            {
                this.Columns.Add("Key", typeof(string));
                this.Columns.Add("Name", typeof(string));
                // A key not in generation form has no date, so MakeDate allows DBNull.
                this.Columns.Add("MakeDate", typeof(DateTime));
                this.Columns.Add("Size", typeof(decimal));
            }
        }
    }
}
