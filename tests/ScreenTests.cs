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
                string id = s.NextId("Room_TypeID");
                s.Set("Room_TypeName", "ห้องแอร์ " + id).Set("Room_Description", "มีแอร์");
                s.Click("btnSave");
                Assert.True(s.Has("Room_TypeID", id));
                Assert.Equal("", s.Text("Room_TypeID"));

                Ui.Get<TextBox>(s.Form, "txtSearch").Text = "แอร์ " + id;
                Assert.Equal(1, s.View.Count);
                Assert.Equal("จำนวนรายการ: 1", s.Count);

                s.Select("Room_TypeID", id);
                Assert.False(s.Editor("Room_TypeID").Enabled, "id locked on edit");
                s.Set("Room_TypeName", "ห้องพัดลม " + id);
                s.Click("btnSave");
                Assert.True(s.Has("Room_TypeName", "ห้องพัดลม " + id) || s.View.Count == 0);

                Ui.Get<TextBox>(s.Form, "txtSearch").Text = "";
                s.Select("Room_TypeID", id);
                s.Click("btnDelete");
                Assert.False(s.Has("Room_TypeID", id), "deleted");

                s.Click("btnNew");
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
