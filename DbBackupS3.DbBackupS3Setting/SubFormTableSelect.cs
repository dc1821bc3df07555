/*
 * Dialog that lists an ODBC data source's base tables as check boxes for choosing which tables to
 * back up. The caller runs SetDefault with a connection string to fill the list, then
 * SetCheckedTable to tick the tables already chosen, and after OK reads GetCheckedTable. Ticking
 * only matches names already in the list, so SetDefault must come first.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;
using ValdeFen.Data;
namespace ITLib.Db
{
	/// <summary>
	/// <span class="en">Table select form</span>
	/// <span class="ja">テーブル選択フォーム</span>
	/// </summary>
	public class SubFormTableSelect : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTable;
		private System.Windows.Forms.CheckedListBox clbTable;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
        #region Windows フォーム デザイナで生成されたコード
		/// <summary>
        /// デザイナ サポートに必要
		/// このメソッドの内容をコード エディタで変更しないでください
		/// </summary>
		private void InitializeComponent()
		{
            this.lblTable = new System.Windows.Forms.Label();
            this.clbTable = new System.Windows.Forms.CheckedListBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTable
            // 
            this.lblTable.Location = new System.Drawing.Point(12, 9);
            this.lblTable.Name = "lblTable";
            this.lblTable.Size = new System.Drawing.Size(260, 16);
            this.lblTable.TabIndex = 0;
            this.lblTable.Text = "バックアップするテーブルを選択してください";
            // 
            // clbTable
            // 
            this.clbTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.clbTable.CheckOnClick = true;
            this.clbTable.Location = new System.Drawing.Point(12, 28);
            this.clbTable.Name = "clbTable";
            this.clbTable.Size = new System.Drawing.Size(260, 186);
            this.clbTable.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(116, 226);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(197, 226);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "キャンセル";
            // 
            // SubFormTableSelect
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.lblTable);
            this.Controls.Add(this.clbTable);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SubFormTableSelect";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "テーブル選択";
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>コンストラクション
		/// </summary>
		public SubFormTableSelect()
		{
			InitializeComponent();
		}

		#region パブリックメソッド
		/// <summary>
		/// データソースのテーブル一覧を取得します(取得できない場合、テーブルがない場合は false)
		/// </summary>
		public bool SetDefault(string connectionString)
		{
			// Clearing first keeps names from an earlier data source out of the list.
			clbTable.Items.Clear();
			try
			{
				using(OdbcConnection myConnection = new OdbcConnection(connectionString))
				{
					myConnection.Open();
					// Mono's OdbcConnection.GetSchema fails, so the base tables are read from
					// information_schema, without the system schemas.
					OdbcCommand myCommand = new OdbcCommand("SELECT table_name FROM information_schema.tables"
						+ " WHERE table_type = ? AND table_schema NOT IN (?, ?) ORDER BY table_name", myConnection);
					// ODBC binds ? markers by position, so the three values must be added in this
					// order; the names given here are not used for matching.
					myCommand.Parameters.AddWithValue("table_type", "BASE TABLE");
					myCommand.Parameters.AddWithValue("schema1", "pg_catalog");
					myCommand.Parameters.AddWithValue("schema2", "information_schema");
					using(OdbcDataReader myReader = myCommand.ExecuteReader())
					{
						while(myReader.Read())
							clbTable.Items.Add(StringUtils.Parse(myReader[0]));
					}
				}
			}
			catch
			{
				// Any connection or query error, such as a wrong password, returns false.
				return false;
			}
			// A source that connects but has no base tables also returns false.
			return clbTable.Items.Count > 0;
		}

		/// <summary>
		/// TableId 列のテーブルをチェックします
		/// </summary>
		public void SetCheckedTable(DataTable table)
		{
			// Select() leaves out the rows deleted in the grid.
			foreach(DataRow myRow in table.Select())
			{
				// Names match by exact string equality; a TableId that is not in the list, such as
				// a dropped table, is skipped.
				int index = clbTable.Items.IndexOf(StringUtils.Parse(myRow["TableId"]));
				if(index >= 0)
					clbTable.SetItemChecked(index, true);
			}
		}

		/// <summary>
		/// チェックしたテーブルを一覧の順に TableId 列で返します
		/// </summary>
		public DataTable GetCheckedTable()
		{
			DataTable myTable = new DataTable();
			myTable.Columns.Add("TableId", typeof(string));
			// CheckedItems follows the list order, which is the name order from the query, not the
			// order of ticking or of the grid.
			foreach(object myItem in clbTable.CheckedItems)
				myTable.Rows.Add(StringUtils.Parse(myItem));
			return myTable;
		}
		#endregion
	}
}
