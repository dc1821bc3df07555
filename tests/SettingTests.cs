/*
 * Drives MainForm and SubFormTableSelect in process, reading private controls and calling private
 * methods through reflection. MainForm loads DbBackupS3.xml from the startup folder. The test
 * writes a sample there first, then checks that the controls show it and that SetXml writes it
 * back unchanged. The picker test runs against the sample data source.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DbBackupS3.BackupJob;
using DbBackupS3.DbBackupS3Setting;
using ITLib.Db;
using Xunit;

namespace DbBackupS3.Tests
{
    /// <summary>
    /// The settings app under Xvfb, reached through its own methods: MessageBox would block a test.
    /// </summary>
    [Collection("DbBackupS3.xml")]
    public class SettingTests
    {
        private static T Field<T>(object form, string name)
        {
            // Reads a private control field by name; a wrong name makes GetField return null and
            // the call throw.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static void Call(MainForm form, string name)
        {
            typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
        }

        [Fact]
        public void MainFormLoadsTheSettingsAndSavesThemBack()
        {
            // MainForm reads and writes the settings file in the startup folder.
            string path = Path.Combine(Application.StartupPath, "DbBackupS3.xml");
            XmlConfig written = BackupJobTests.SampleConfig("dbbackup", "DbBackupS3Sample", "dbbackup", 3);
            DataRow row = written.XmlMain.Rows[0];
            // Schedule is on for Sunday and Wednesday at 5:30, so the group box should be enabled.
            foreach (string column in new[] { "Monday", "Tuesday", "Thursday", "Friday", "Saturday" }) row[column] = 0;
            row["Schedule"] = row["Sunday"] = row["Wednesday"] = 1;
            row["Hour"] = 5;
            row["Minute"] = 30;
            written.SetXml(path);

            using (MainForm form = new MainForm())
            {
                // Showing the form raises its load handling, which fills the controls from the
                // file.
                form.Show();
                Assert.Equal("DbBackupS3Sample", Field<TextBox>(form, "txtDSN").Text);
                Assert.True(Field<GroupBox>(form, "grbSchedule").Enabled);
                DataGridView grid = Field<DataGridView>(form, "grvTableList");
                // Three rows: the two tables and the grid's empty line for adding a new one.
                Assert.Equal(3, grid.Rows.Count);

                XmlConfig read = new XmlConfig();
                // Deleting the file first ensures the file read back is the one SetXml writes.
                File.Delete(path);
                Call(form, "SetXml");
                read.GetXml(path);
                Assert.Equal(row.ItemArray, read.XmlMain.Rows[0].ItemArray);
                Assert.Equal(new object[] { "customer", "product" }, read.XmlTable.Rows.Cast<DataRow>().Select(r => r["TableId"]));

                // Schedule off clears the days and the time.
                Field<CheckBox>(form, "chkSchedule").Checked = false;
                Assert.False(Field<GroupBox>(form, "grbSchedule").Enabled);
                Call(form, "SetXml");
                read.GetXml(path);
                // With the schedule off, the flags are written as "0" and the hour and minute as
                // "-1".
                Assert.Equal(new object[] { "0", "0", "0", "-1", "-1" },
                    new[] { "Schedule", "Sunday", "Wednesday", "Hour", "Minute" }.Select(c => read.XmlMain.Rows[0][c]));

                // A new data source name clears the table list.
                Field<TextBox>(form, "txtDSN").Text = "Other";
                // Only the grid's empty new-row line is left.
                Assert.Equal(1, grid.Rows.Count);
            }
        }

        [Fact]
        public void TablePickerListsChecksAndReturnsTheSampleTables()
        {
            using (SubFormTableSelect picker = new SubFormTableSelect())
            {
                // A wrong password makes SetDefault return false.
                Assert.False(picker.SetDefault("DSN=DbBackupS3Sample;UID=dbbackup;PWD=wrong"));
                Assert.True(picker.SetDefault("DSN=DbBackupS3Sample;UID=dbbackup;PWD=dbbackup"));
                Assert.Equal(new object[] { "customer", "product" }, Field<CheckedListBox>(picker, "clbTable").Items.Cast<object>());

                DataTable grid = new DataTable();
                grid.Columns.Add("TableId");
                grid.Rows.Add("product");
                grid.Rows.Add("missing");
                grid.Rows.Add("customer");
                // missing is not a table of the source and is skipped.
                picker.SetCheckedTable(grid);
                // The result follows the list's name order, not the grid's order.
                Assert.Equal(new object[] { "customer", "product" }, picker.GetCheckedTable().Rows.Cast<DataRow>().Select(r => r["TableId"]));
            }
        }
    }
}
