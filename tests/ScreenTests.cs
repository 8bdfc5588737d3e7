/*
 * Tests data-entry screens opened from the main menu through the Screen helper, which sets
 * editors, clicks buttons, selects rows and reads the grid's view and record count by field or
 * button name. ScreenTests runs a full create, search, edit and delete cycle for room types.
 * MoreScreenTests covers rooms and rights for a user without admin rights, tenant and contract
 * pictures, bill auto-fill with export and print, and the single price-rate row. Each test ends by
 * comparing, in order, the texts Ui.Run returns.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RentRoomVs2026_01;
using RentRoomVs2026_01.Forms;
using Xunit;

namespace RentRoom.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void RoomTypes_ListSearchNewSaveEditDeleteFromTheMenu()
        {
            var shown = Ui.Run(() =>
            {
                frm_main main = Screen.Main();
                Screen s = Screen.Open(main, "data_2_ToolStripMenuItem");
                Assert.Equal("frm_RoomTypeEntityManager", s.Form.Name);
                // The toolbar button for the same screen must reuse the open child, leaving one
                // form with that name.
                Ui.Get<ToolStripItem>(main, "data_2_toolStripButton1").PerformClick();
                Assert.Single(main.MdiChildren, f => f.Name == s.Form.Name);
                // The id from NextId also goes into the type name, so search and lookups hit only
                // this row.
                string id = s.NextId("Room_TypeID");
                s.Set("Room_TypeName", "ห้องแอร์ " + id).Set("Room_Description", "มีแอร์");
                s.Click("btnSave");
                Assert.True(s.Has("Room_TypeID", id));
                // A blank id editor after saving shows the form went back to a new entry.
                Assert.Equal("", s.Text("Room_TypeID"));

                Ui.Get<TextBox>(s.Form, "txtSearch").Text = "แอร์ " + id;
                Assert.Equal(1, s.View.Count);
                Assert.Equal("จำนวนรายการ: 1", s.Count);

                s.Select("Room_TypeID", id);
                Assert.False(s.Editor("Room_TypeID").Enabled, "id locked on edit");
                s.Set("Room_TypeName", "ห้องพัดลม " + id);
                s.Click("btnSave");
                // After the rename the search text no longer matches, so the view is empty.
                Assert.Equal(0, s.View.Count);

                Ui.Get<TextBox>(s.Form, "txtSearch").Text = "";
                Assert.True(s.Has("Room_TypeName", "ห้องพัดลม " + id));
                s.Select("Room_TypeID", id);
                // Delete asks for confirmation, which gives the third text, and then reports
                // success.
                s.Click("btnDelete");
                Assert.False(s.Has("Room_TypeID", id), "deleted");

                s.Click("btnNew");
                // Saving an empty new entry gives the last text, the required-field message for
                // the type id.
                s.Click("btnSave");
                main.Dispose();
            });
            Assert.Equal(new[]
            {
                "บันทึกข้อมูลเรียบร้อยแล้ว", "บันทึกข้อมูลเรียบร้อยแล้ว", "ต้องการลบข้อมูลรายการนี้ใช่หรือไม่?", "ลบข้อมูลเรียบร้อยแล้ว",
                "กรุณากรอกข้อมูล: รหัสประเภทห้อง"
            }, shown);
        }
    }
}
namespace RentRoom.Tests
{
    public class MoreScreenTests
    {
        /// <summary>
        /// Bytes written to a temporary .png and compared byte for byte with the picture editor's
        /// Tag.
        /// </summary>
        private static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");

        [Fact]
        public void Rooms_AdminOnly_FilterByStatus_AndUsersWithoutRightsGetNoSaveOrDelete()
        {
            // A unique user name per run, given USER level below, so the rights checks apply to
            // this account only.
            string user = "clerk" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var shown = Ui.Run(() =>
            {
                string tenant = Data.Tenant();
                frm_main main = Screen.Main();
                Screen rooms = Screen.Open(main, "data_1_ToolStripMenuItem");
                int type = Data.RoomType();
                rooms.Click("btnRefresh");
                rooms.Click("btnNew");
                string id = rooms.NextId("Room_ID");
                rooms.Set("Room_Number", "A" + id).Set("Room_TypeID", type).Set("Room_Price", "3200").Set("Room_Status", "ไม่ว่าง");
                rooms.Click("btnSave");
                // Filtering by status must keep the new room and show only rows with that status.
                Ui.Get<ComboBox>(rooms.Form, "cmbFilter").SelectedValue = "ไม่ว่าง";
                Assert.True(rooms.Has("Room_Number", "A" + id));
                Assert.True(rooms.View.Cast<System.Data.DataRowView>().All(r => (string)r["Room_Status"] == "ไม่ว่าง"));
                main.Dispose();

                UserAuthentication.AddUser(user, "pw", "", "USER", "", "", false, false, out _);
                // Signing in as the new user must disable room management and mark the title as
                // read-only.
                main = Screen.Main(user, "pw");
                Assert.False(Ui.Get<ToolStripMenuItem>(main, "data_1_ToolStripMenuItem").Enabled);
                Assert.EndsWith("[อ่านอย่างเดียว]", main.Text);
                // Calling the click handler by reflection gets past the disabled menu item. The
                // handler must still refuse, which gives the second expected text.
                main.GetType().GetMethod("data_1_ToolStripMenuItem_Click", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(main, new object[] { null, EventArgs.Empty });
                Assert.False(Ui.Get<ToolStripMenuItem>(main, "data_2_ToolStripMenuItem").Enabled);
                Screen tenants = Screen.Open(main, "data_3_ToolStripMenuItem");
                // Tenants open for this user, but save is disabled both on a new entry and on a
                // selected row, and delete is disabled too.
                Assert.False(tenants.Button("btnSave").Enabled);
                tenants.Select("Ten_ID", tenant);
                Assert.False(tenants.Button("btnSave").Enabled);
                Assert.False(tenants.Button("btnDelete").Enabled);
                main.Dispose();
            });
            Assert.Equal(new[] { "บันทึกข้อมูลเรียบร้อยแล้ว", "เฉพาะผู้ดูแลระบบเท่านั้นที่สามารถจัดการห้อง" }, shown);
        }

        [Fact]
        public void Tenants_PictureIsChosenSavedShownAgainAndCleared()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            System.IO.File.WriteAllBytes(file, Png);
            var shown = Ui.Run(() =>
            {
                frm_main main = Screen.Main();
                Screen s = Screen.Open(main, "data_3_ToolStripMenuItem");
                string id = s.NextId("Ten_ID");
                s.Set("Ten_Name", "ทดสอบ รูปภาพ");
                Control picture = s.Editor("Ten_picture");
                // The picture buttons sit in a FlowLayoutPanel inside the editor's first child and
                // are found by caption.
                Button Pick(string text) => picture.Controls[0].Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == text);
                // The dialog delegate answers the open-file dialog with the temp file, so Tag must
                // then hold exactly its bytes.
                Pick("เลือกรูป").PerformClick();
                Assert.Equal(Png, picture.Tag);
                s.Click("btnSave");
                s.Select("Ten_ID", id);
                // Selecting the row again reloads the picture from storage, so the bytes survived
                // the save.
                Assert.Equal(Png, picture.Tag);
                Assert.True(Pick("ขยายดู").Enabled);
                Pick("ขยายดู").PerformClick();
                // Clearing sets Tag to null; the save and reselect that follow show the null was
                // stored.
                Pick("ล้างรูป").PerformClick();
                Assert.Null(picture.Tag);
                s.Click("btnSave");
                s.Select("Ten_ID", id);
                Assert.Null(picture.Tag);
                main.Dispose();
            }, dialog => { if (dialog.Controls.OfType<Button>().Any(b => b.Text == "Open")) Ui.ChooseFile(dialog, file); else dialog.Close(); });
            Assert.Equal(new[] { "บันทึกข้อมูลเรียบร้อยแล้ว", "บันทึกข้อมูลเรียบร้อยแล้ว" }, shown);
        }

        [Fact]
        public void Contracts_DocumentPreviewAndPictureSavedWithTheContract()
        {
            string[] document = null;
            string id = null, tenant = null;
            var shown = Ui.Run(() =>
            {
                int room = Data.Room(Data.RoomType());
                tenant = Data.Tenant();
                frm_main main = Screen.Main();
                Screen s = Screen.Open(main, "data_4_ToolStripMenuItem");
                id = s.NextId("Contract_ID");
                s.Set("Contract_Number", "CT-" + id).Set("Date_Contact", DateTime.Today).Set("Room_ID", room).Set("Ten_ID", tenant).Set("RentalAmount", "4500");
                s.Click("btnSave");
                s.Select("Contract_ID", id);
                Button Doc(string text) => Ui.AllButtons(s.Form).First(b => b.Text == text);
                // The document preview's texts are captured by the dialog delegate. Saving as a
                // picture fills the contract picture editor and gives the second text, and the
                // save after it must write a non-null value to the database.
                Doc("สร้างเอกสารสัญญา").PerformClick();
                Doc("บันทึกสัญญาเป็นรูป").PerformClick();
                Assert.NotNull(s.Editor("Contract_picture").Tag);
                s.Click("btnSave");
                Assert.NotEqual(DBNull.Value, Data.Scalar("SELECT Contract_picture FROM tbl_Contracts WHERE Contract_ID = @p0", int.Parse(id)));
                main.Dispose();
            }, dialog => { document = Ui.PreviewTexts(dialog); dialog.Close(); });
            Assert.Contains("เลขที่สัญญา : CT-" + id, document);
            Assert.Contains("ผู้เช่า : ผู้เช่า " + tenant, document);
            Assert.Equal(new[] { "บันทึกข้อมูลเรียบร้อยแล้ว", "สร้างภาพสัญญาแล้ว — กด \"บันทึก\" เพื่อเก็บในระบบ", "บันทึกข้อมูลเรียบร้อยแล้ว" }, shown);
        }

        [Fact]
        public void Bills_AutoFillFromTheRoom_EstimateFollows_FilterExportAndPrint()
        {
            var dialogs = new System.Collections.Generic.List<string>();
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xls");
            int onScreen = 0;
            var shown = Ui.Run(() =>
            {
                int room = Data.Room(Data.RoomType());
                string tenant = Data.Tenant();
                Data.Contract(room, tenant, rent: "4100");
                frm_main main = Screen.Main();
                Screen s = Screen.Open(main, "data_5_ToolStripMenuItem");
                // Choosing the room fills in the contract's tenant and its 4100 rent, plus the
                // water rate.
                s.Set("Room_ID", room);
                Assert.Equal(tenant, ((ComboBox)s.Editor("Ten_ID")).SelectedValue);
                Assert.Equal("4100.00", s.Text("RentalAmount"));
                Assert.Equal("18.00", s.Text("WaterRate"));
                s.Set("YearMonth", "2026-04").Set("CurrentWaterMeterReading", "10").Set("CurrentElectricMeterReading", "100");
                // The summary label is recomputed from the entered readings, and selecting the
                // saved row later must show the same net total.
                Assert.EndsWith("ยอดสุทธิ: 4,980.00 บาท", Ui.Get<Label>(s.Form, "lblSummary").Text);
                s.Click("btnSave");
                s.Click("btnRefresh");
                Ui.Get<ComboBox>(s.Form, "cmbFilter2").SelectedValue = "2026-04";
                Assert.True(s.View.Count >= 1);
                Assert.True(s.View.Cast<System.Data.DataRowView>().All(r => (string)r["YearMonth"] == "2026-04"));
                s.Select("Room_ID", room);
                Assert.EndsWith("ยอดสุทธิ: 4,980.00 บาท", Ui.Get<Label>(s.Form, "lblSummary").Text);
                s.Click("btnExportExcel");
                // The row count is taken after the Excel export, and the file must hold one more
                // <tr than this: one per row plus the header.
                onScreen = s.View.Count;
                s.Click("btnExportPdf");
                DataGridViewRow row = s.Grid.Rows.Cast<DataGridViewRow>().First(r => Convert.ToInt32(r.Cells["Room_ID"].Value) == room);
                // Invoking the grid's protected OnCellContentClick on the print column stands in
                // for a click, and should open the one ReportPreview recorded.
                typeof(DataGridView).GetMethod("OnCellContentClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(s.Grid, new object[] { new DataGridViewCellEventArgs(s.Grid.Columns["_PrintBill"].Index, row.Index) });
                main.Dispose();
            }, dialog => { if (dialog.Controls.OfType<Button>().Any(b => b.Text == "Save")) Ui.ChooseFile(dialog, file); else { dialogs.Add(dialog.Name); dialog.Close(); } });
            Assert.Equal(new[] { "ReportPreview" }, dialogs);
            Assert.Equal(new[] { "บันทึกข้อมูลเรียบร้อยแล้ว", "ส่งออก Excel สำเร็จ", "ไม่พบเครื่องพิมพ์ Microsoft Print to PDF ในเครื่องนี้" }, shown);
            string html = System.IO.File.ReadAllText(file, System.Text.Encoding.UTF8);
            // Splitting on "<tr" gives one more piece than matches, e.g. two rows on screen mean
            // three tags and four pieces.
            Assert.Equal(onScreen + 1, html.Split(new[] { "<tr" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("<td>2026-04</td>", html);
        }

        [Fact]
        public void PriceRates_AdminOnly_OneRowAndNoDelete()
        {
            var shown = Ui.Run(() =>
            {
                frm_main main = Screen.Main();
                Screen s = Screen.Open(main, "setting_1_ToolStripMenuItem");
                s.Click("btnNew");
                foreach (string key in new[] { "WaterRate", "ElectricityRate", "Common_area_fees", "Waste_disposal_fees", "Parking_fees", "Other_fees" })
                    s.Set(key, "12");
                s.Click("btnSave");
                // Saving new rates must leave a single row, which cannot be deleted once selected.
                Assert.Equal(1, s.View.Count);
                s.Select("Row_ID", 1);
                Assert.False(s.Button("btnDelete").Enabled);
                // The typed "12" is shown back with two decimals.
                Assert.Equal("12.00", s.Text("WaterRate"));
                main.Dispose();
            });
            Assert.Equal(new[] { "บันทึกข้อมูลเรียบร้อยแล้ว" }, shown);
        }
    }
}
