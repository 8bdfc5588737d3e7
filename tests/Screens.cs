using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using K_LicenseMaster.Core;
using K_LicenseMaster.UI;
using RentRoomVs2026_01;
using RentRoomVs2026_01.Forms;
using Xunit;

namespace RentRoom.Tests
{
    /// <summary>The main window after a login, and a management screen opened from it, driven as a user does.</summary>
    public sealed class Screen
    {
        public readonly frm_EntityManager Form;

        public Screen(frm_EntityManager form) { Form = form; }

        /// <summary>
        /// What Program.Main does before the login: the licence check, passed by starting the trial
        /// in the test's own registry as a user does, then the schema update.
        /// </summary>
        public static void ProgramStart()
        {
            RentRoomLicenseConfig.Initialize();
            LicenseManager.StartTrial();
            Assert.True(LicenseBootstrap.IsAccessAllowed());
            DatabaseSchemaUpdater.ApplyPendingUpdates();
        }

        public static frm_main Main(string user = "admin", string password = "admin")
        {
            ProgramStart();
            ForgetClosedMainWindows();
            MeterApiSettings.Save(false, 9080, "");
            Assert.True(UserAuthentication.Authenticate(user, password, out string message), message);
            var main = new frm_main();
            main.Show();
            return main;
        }

        /// <summary>Main windows of earlier tests are gone, but their settings handler stays subscribed.</summary>
        public static void ForgetClosedMainWindows() =>
            typeof(MeterApiSettings).GetField("SettingsChanged", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);

        /// <summary>Clicks a menu item of the main window and returns the screen it opened.</summary>
        public static Screen Open(frm_main main, string menuItem)
        {
            Ui.Get<ToolStripMenuItem>(main, menuItem).PerformClick();
            Application.DoEvents();
            return new Screen(main.MdiChildren.OfType<frm_EntityManager>().Last());
        }

        public Control Editor(string key) => Ui.Get<Dictionary<string, Control>>(Form, "_editorControls")[key];
        public Button Button(string name) => Ui.Get<Button>(Form, name);
        public DataView View => Ui.Get<DataView>(Form, "_dataView");
        public DataGridView Grid => Ui.Get<DataGridView>(Form, "dgvData");
        public string Count => Ui.Get<Label>(Form, "lblRecordCount").Text;
        public void Click(string button) => Button(button).PerformClick();

        public Screen Set(string key, object value)
        {
            Control c = Editor(key);
            if (c is TextBox t) t.Text = Convert.ToString(value);
            else if (c is ComboBox combo) combo.SelectedValue = value;
            else if (c is DateTimePicker d) { d.Value = (DateTime)value; d.Checked = true; }
            return this;
        }

        public string Text(string key) => Editor(key).Text;

        /// <summary>Presses the next-id button beside the first field.</summary>
        public string NextId(string key)
        {
            Control cell = Editor(key).Parent;
            cell.Controls.OfType<Button>().Single().PerformClick();
            return Text(key);
        }

        /// <summary>Selects the grid row whose column holds the value, as a click on it does.</summary>
        public void Select(string column, object value)
        {
            DataGridViewRow row = Grid.Rows.Cast<DataGridViewRow>().First(r => Convert.ToString(r.Cells[column].Value) == Convert.ToString(value));
            DataGridViewCell cell = row.Cells.Cast<DataGridViewCell>().First(c => c.Visible);
            Grid.CurrentCell = cell;
            typeof(DataGridView).GetMethod("OnCellClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(Grid, new object[] { new DataGridViewCellEventArgs(cell.ColumnIndex, row.Index) });
        }

        public bool Has(string column, object value) => View.Cast<DataRowView>().Any(r => Convert.ToString(r[column]) == Convert.ToString(value));
    }
}
