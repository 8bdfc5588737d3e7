/*
 * Exercises the program's database layer against the configured database: connection resolution,
 * schema updates, login, business details, the room, tenant, contract and bill services, meter
 * syncing, reports and the DatabaseOperations helpers. Each test builds its own rows through Data,
 * with fresh ids, and checks results by reading them back through the services or with
 * Data.Scalar. Test bodies run inside Ui.Run. The constructor repeats the program's start for
 * every test instance.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using RentRoomVs2026_01;
using RentRoomVs2026_01.Api.Models;
using RentRoomVs2026_01.Core;
using RentRoomVs2026_01.Reports;
using Xunit;

namespace RentRoom.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// Because xUnit creates a new instance per test, the program's start is repeated before
        /// every test.
        /// </summary>
        public DatabaseTests() => Screen.ProgramStart();

        /// <summary>
        /// Fixed picture bytes used to check that image columns give back exactly what was saved.
        /// </summary>
        private static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");

        [Fact]
        public void Connection_ResolvesToTheStringThatOpens_AndSavesIt() => Ui.Run(() =>
        {
            // The resolved string must equal the app config entry, must have been written to the
            // external file, and must open a connection.
            string expected = ConfigurationManager.ConnectionStrings["ConnectDB"].ConnectionString;
            Assert.Equal(expected, ConnectionSettings.ConnectionString);
            Assert.Equal(expected, File.ReadAllText(ConnectionSettings.ExternalConfigPath));
            Assert.True(DbHelper.TestConnection());

            // A start that can't save the string (here a folder stands where the file goes) still uses it.
            var cached = typeof(ConnectionSettings).GetField("_resolvedConnectionString", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            File.Delete(ConnectionSettings.ExternalConfigPath);
            // A folder at the file's path makes the write fail; the file is deleted first because
            // a folder cannot be created where a file already stands.
            Directory.CreateDirectory(ConnectionSettings.ExternalConfigPath);
            try
            {
                cached.SetValue(null, null);
                Assert.Equal(expected, ConnectionSettings.ConnectionString);
            }
            finally
            {
                // Afterwards the folder goes, the cache is cleared and Initialize runs, so later
                // tests get the settings resolved afresh.
                Directory.Delete(ConnectionSettings.ExternalConfigPath);
                cached.SetValue(null, null);
                ConnectionSettings.Initialize();
            }
        });

        [Fact]
        public void SchemaUpdater_AddsPictureColumnAndBusinessInfoOnce() => Ui.Run(() =>
        {
            // Both schema items are removed by hand, then the updater runs twice: the column must
            // come back, and the second run must not add a second business info row.
            DbHelper.ExecuteNonQuery("ALTER TABLE tbl_Contracts DROP COLUMN Contract_picture");
            DbHelper.ExecuteNonQuery("DROP TABLE tbl_BusinessInfo");
            DatabaseSchemaUpdater.ApplyPendingUpdates();
            DatabaseSchemaUpdater.ApplyPendingUpdates();
            // COL_LENGTH gives NULL for a missing column, so a non-null value shows the column
            // exists.
            Assert.NotEqual(DBNull.Value, Data.Scalar("SELECT COL_LENGTH('tbl_Contracts', 'Contract_picture')"));
            Assert.Equal(1, Convert.ToInt32(Data.Scalar("SELECT COUNT(*) FROM tbl_BusinessInfo")));
        });

        [Fact]
        public void Login_SetsTheSession_AndRefusesSuspendedAndBlank() => Ui.Run(() =>
        {
            // A username of only a space counts as blank and gives the enter-username message; an
            // empty password gives the enter-password message.
            Assert.False(UserAuthentication.Authenticate(" ", "x", out string message));
            Assert.Equal("กรุณากรอกชื่อผู้ใช้", message);
            Assert.False(UserAuthentication.Authenticate("admin", "", out message));
            Assert.Equal("กรุณากรอกรหัสผ่าน", message);

            string name = "user" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The user is added with can-save true and can-delete false, which the session flags
            // checked below must reflect.
            Assert.True(UserAuthentication.AddUser(name, "pw", "", "user", "", "", true, false, out message), message);
            string Stored() => (string)Data.Scalar("SELECT Password FROM tbl_Users WHERE Username = @p0", name);
            // The stored password must differ from what was typed, so it is not kept as plain
            // text.
            Assert.NotEqual("pw", Stored());
            Assert.True(UserAuthentication.Authenticate(name, "pw", out message));

            // A password an older database keeps as plain text is hashed at the start and still logs in.
            DbHelper.ExecuteNonQuery("UPDATE tbl_Users SET Password = @pw WHERE Username = @u", new[] { new SqlParameter("@pw", "plain-pw"), new SqlParameter("@u", name) });
            DatabaseSchemaUpdater.ApplyPendingUpdates();
            Assert.NotEqual("plain-pw", Stored());
            Assert.True(UserAuthentication.Authenticate(name, "plain-pw", out message), message);
            // A successful login fills Program's session fields; the level comes back as USER
            // although the user was added as user.
            Assert.Equal("USER", Program.User_Level);
            Assert.True(Program.User_CanSave);
            Assert.False(Program.User_CanDelete);
            Assert.Contains(name, UserAuthentication.GetAllUsernames());

            // ระงับ marks the account suspended: login is refused with the
            // not-enabled-or-suspended message, and the name drops out of GetAllUsernames but
            // still appears in GetAllUsers.
            DbHelper.ExecuteNonQuery("UPDATE tbl_Users SET User_Status = @status WHERE Username = @u", new[] { new SqlParameter("@status", "ระงับ"), new SqlParameter("@u", name) });
            Assert.False(UserAuthentication.Authenticate(name, "plain-pw", out message));
            Assert.Equal("บัญชีผู้ใช้นี้ยังไม่ได้เปิดใช้งานหรือถูกระงับ", message);
            Assert.DoesNotContain(name, UserAuthentication.GetAllUsernames());
            Assert.Contains(name, UserAuthentication.GetAllUsers().Rows.Cast<DataRow>().Select(r => (string)r["Username"]));
        });

        [Fact]
        public void BusinessInfo_SaveThenLoad_AndHeaderFallback() => Ui.Run(() =>
        {
            // A blank business name must still leave a non-blank bill header.
            BusinessInfoService.Save(new BusinessInfo { BusinessName = "" });
            Assert.False(string.IsNullOrWhiteSpace(BusinessInfoService.GetBillHeaderTitle()));
            // After a full save, Load returns the saved fields and the header includes the
            // business name.
            BusinessInfoService.Save(new BusinessInfo { BusinessName = "หอพักทดสอบ", OwnerName = "เจ้าของ", Phone = "021234567" });
            BusinessInfo loaded = BusinessInfoService.Load();
            Assert.Equal("หอพักทดสอบ", loaded.BusinessName);
            Assert.Equal("021234567", loaded.Phone);
            Assert.Contains("หอพักทดสอบ", BusinessInfoService.GetBillHeaderTitle());
        });

        [Fact]
        public void Rooms_RoomTypesAndTenants_SaveEditDeleteWithNextIds() => Ui.Run(() =>
        {
            // Next ids are one past the last saved, so after type 12 the next is 13.
            int type = Data.RoomType();
            Assert.Equal((type + 1).ToString(), RoomRentalCrudService.GetNextRoomTypeId());
            Assert.Contains(RoomRentalCrudService.GetRoomTypeOptions(), o => Convert.ToInt32(o.Value) == type);

            int room = Data.Room(type, "2500.50");
            Assert.Equal((room + 1).ToString(), RoomRentalCrudService.GetNextRoomId());
            DataRow row = Data.Row(RoomRentalCrudService.GetRoomManageData(), "Room_ID", room);
            // Room_Price comes back as a decimal, so the text 2500.50 is kept without rounding.
            Assert.Equal(2500.50m, row["Room_Price"]);
            Assert.Equal("แบบ " + type, row["RoomTypeName"]);
            // Passing true edits the row with this Room_ID instead of inserting one.
            Assert.True(RoomRentalCrudService.SaveRoom(new Dictionary<string, object>
            {
                { "Room_ID", room.ToString() }, { "Room_Number", "R-EDIT" }, { "Room_TypeID", type }, { "Room_Price", "2600" }, { "Room_Status", "ไม่ว่าง" }
            }, true, out string e), e);
            Assert.Equal("R-EDIT", Data.Row(RoomRentalCrudService.GetRoomManageData(), "Room_ID", room)["Room_Number"]);
            // RoomCount counts the rooms per type; exactly one room refers to this type.
            Assert.Equal(1, Convert.ToInt32(Data.Row(RoomRentalCrudService.GetRoomTypeManageData(), "Room_TypeID", type)["RoomCount"]));
            // Inserting with an existing Room_ID fails, and TranslateErrorMessage turns the
            // database error into the cannot-save-duplicate text.
            Assert.False(RoomRentalCrudService.SaveRoom(new Dictionary<string, object>
            {
                { "Room_ID", room.ToString() }, { "Room_Number", "R-DUP" }, { "Room_TypeID", type }
            }, false, out e));
            Assert.StartsWith("ไม่สามารถบันทึกข้อมูลซ้ำได้", cs_accessories.TranslateErrorMessage(e));
            // A type still used by a room cannot be deleted and gives the referenced-by-other-data
            // message; once the room is deleted the same call succeeds.
            Assert.False(RoomRentalCrudService.DeleteRoomType(type, out e));
            Assert.Equal("ไม่สามารถลบหรือแก้ไขข้อมูลนี้ได้ เนื่องจากมีข้อมูลอื่นอ้างอิงอยู่", cs_accessories.TranslateErrorMessage(e));
            Assert.True(RoomRentalCrudService.DeleteRoom(room, out e), e);
            Assert.Null(Data.Row(RoomRentalCrudService.GetRoomManageData(), "Room_ID", room));
            Assert.True(RoomRentalCrudService.DeleteRoomType(type, out e), e);

            string tenant = Data.Tenant(Png);
            Assert.Matches("^T\\d{3}$", tenant);
            DataRow t = Data.Row(RoomRentalCrudService.GetTenantManageData(), "Ten_ID", tenant);
            Assert.Equal(Png, t["Ten_picture"]);
            Assert.Contains(RoomRentalCrudService.GetTenantOptions(), o => (string)o.Value == tenant);
            // Tenant edits go by AID; passing null for the picture clears the column to DBNull.
            Assert.True(RoomRentalCrudService.SaveTenant(new Dictionary<string, object>
            {
                { "AID", t["AID"] }, { "Ten_ID", tenant }, { "Ten_Name", "ชื่อใหม่" }, { "Ten_picture", null }
            }, true, out e), e);
            t = Data.Row(RoomRentalCrudService.GetTenantManageData(), "Ten_ID", tenant);
            Assert.Equal("ชื่อใหม่", t["Ten_Name"]);
            Assert.Equal(DBNull.Value, t["Ten_picture"]);
            Assert.True(RoomRentalCrudService.DeleteTenant(t["AID"], out e), e);
        });

        [Fact]
        public void ContractsAndBills_ComputeTotals_AndAutoFillFromContractAndRates() => Ui.Run(() =>
        {
            // Two saves with true must leave a single rate row; the second sets water to 21, which
            // the auto-fill below uses.
            Assert.True(RoomRentalCrudService.SavePriceRate(new Dictionary<string, object>
            {
                { "WaterRate", "20" }, { "ElectricityRate", "8" }, { "Common_area_fees", "100" }, { "Parking_fees", "50" }
            }, true, out string e), e);
            Assert.True(RoomRentalCrudService.SavePriceRate(new Dictionary<string, object> { { "WaterRate", "21" }, { "ElectricityRate", "8" }, { "Common_area_fees", "100" } }, true, out e), e);
            Assert.Equal(1, RoomRentalCrudService.GetPriceRateManageData().Rows.Count);

            int room = Data.Room(Data.RoomType());
            string tenant = Data.Tenant();
            int contract = Data.Contract(room, tenant, rent: "4000", picture: Png);
            // Clearing the contract's water rate makes auto-fill take water from the rate table
            // (21), while electricity stays the contract's 7 and rent the contract's 4000.
            DbHelper.ExecuteNonQuery("UPDATE tbl_Contracts SET WaterRate = NULL WHERE AID = @aid", new[] { new SqlParameter("@aid", contract) });
            DataRow c = Data.Row(RoomRentalCrudService.GetContractManageData(), "AID", contract);
            Assert.Equal(Png, c["Contract_picture"]);
            Assert.Equal("ผู้เช่า " + tenant, c["Ten_Name"]);

            var fill = RoomRentalCrudService.GetBillingAutoFillData(room, null);
            Assert.Equal(tenant, fill.TenantId);
            Assert.Equal(4000m, fill.RentalAmount);
            Assert.Equal(7m, fill.ElectricityRate);
            Assert.Equal(21m, fill.WaterRate);
            // With no bill yet for the room, the previous reading is 0.
            Assert.Equal(0, fill.PreviousWaterMeterReading);

            // Worked totals: water 15 − 10 = 5 units × 18 = 90; the electric meter fell from 100
            // to 90 and is expected to count as 0; 4000 + 90 + 0 + 100 common fee = 4190, and
            // minus 30 in TotalAmount_tare the net is 4160.
            var bill = new Dictionary<string, object>
            {
                { "Room_ID", room }, { "YearMonth", "2026-01" }, { "Ten_ID", tenant }, { "RentalAmount", "4000" },
                { "PreviousWaterMeterReading", "10" }, { "CurrentWaterMeterReading", "15" }, { "WaterRate", "18" },
                { "PreviousElectricMeterReading", "100" }, { "CurrentElectricMeterReading", "90" }, { "ElectricityRate", "7" },
                { "Common_area_fees", "100" }, { "TotalAmount_tare", "30" }, { "Process_Date", new DateTime(2026, 1, 31) }
            };
            Assert.True(RoomRentalCrudService.SaveBilling(bill, false, out e), e);
            DataRow b = RoomRentalCrudService.GetBillingManageData().Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["Room_ID"]) == room);
            Assert.Equal(5, b["WaterUsage"]);
            Assert.Equal(0, b["ElectricityUsage"]);
            Assert.Equal(4190m, b["TotalAmount"]);
            Assert.Equal(4160m, b["TotalAmount_net"]);
            Assert.Contains(RoomRentalCrudService.GetBillingYearMonthOptions(), o => (string)o.Value == "2026-01");
            // The saved bill now supplies the previous readings: 15 for water when looked up by
            // room, 90 for electricity when looked up by tenant.
            Assert.Equal(15, RoomRentalCrudService.GetBillingAutoFillData(room, null).PreviousWaterMeterReading);
            Assert.Equal(90, RoomRentalCrudService.GetBillingAutoFillData(null, tenant).PreviousElectricMeterReading);

            Assert.True(RoomRentalCrudService.DeleteBilling(b["AID"], out e), e);
            Assert.True(RoomRentalCrudService.DeleteContract(contract, out e), e);
            Assert.Null(Data.Row(RoomRentalCrudService.GetContractManageData(), "AID", contract));
        });

        [Fact]
        public void MeterSync_ListsRoomsUnderContract_AndRefusesBadReadings() => Ui.Run(() =>
        {
            // One room gets a contract and the other none, so only the first should be listed and
            // accepted.
            int room = Data.Room(Data.RoomType());
            string tenant = Data.Tenant();
            Data.Contract(room, tenant);
            int empty = Data.Room(Data.RoomType());

            RoomMeterDto listed = MeterReadingService.GetRoomsForMeterReading("2026-02").Single(r => r.RoomId == room);
            Assert.Equal("ผู้เช่า " + tenant, listed.TenantName);
            Assert.Null(listed.BillAid);

            // The month's own bill is not its previous reading: a reading is listed, and corrected
            // downwards, against the month before.
            Assert.Equal(1, MeterReadingService.SyncMeterReadings(new[] { new MeterReadingDto { RoomId = room, YearMonth = "2026-02", WaterMeter = 12, ElectricMeter = 30 } }).SuccessCount);
            listed = MeterReadingService.GetRoomsForMeterReading("2026-02").Single(r => r.RoomId == room);
            // With no bill in the month before, both previous readings are 0, and the current
            // water is the 12 just sent.
            Assert.Equal(new int?[] { 0, 0, 12 }, new int?[] { listed.PreviousWater, listed.PreviousElectric, listed.CurrentWater });
            // Resending a lower reading for the same month is accepted and overwrites it, so usage
            // becomes 10 − 0 = 10.
            MeterSyncResult corrected = MeterReadingService.SyncMeterReadings(new[] { new MeterReadingDto { RoomId = room, YearMonth = "2026-02", WaterMeter = 10, ElectricMeter = 30 } });
            Assert.Equal(1, corrected.SuccessCount);
            Assert.Equal(10, Convert.ToInt32(Data.Scalar("SELECT WaterUsage FROM tbl_Process WHERE YearMonth = @p0 AND Room_ID = @p1", "2026-02", room)));
            Assert.DoesNotContain(MeterReadingService.GetRoomsForMeterReading("2026-02"), r => r.RoomId == empty);

            // Both readings fail, each with one message in input order: no active contract for the
            // room without one, and a negative meter for the other; nothing counts as a success.
            MeterSyncResult refused = MeterReadingService.SyncMeterReadings(new[]
            {
                new MeterReadingDto { RoomId = empty, YearMonth = "2026-02", WaterMeter = 1, ElectricMeter = 1 },
                new MeterReadingDto { RoomId = room, YearMonth = "2026-02", WaterMeter = -1, ElectricMeter = 1 }
            });
            Assert.Equal(0, refused.SuccessCount);
            Assert.Equal(new[] { "ห้อง " + empty + ": ไม่พบสัญญาเช่าที่ใช้งานอยู่", "ห้อง " + room + ": ค่ามิเตอร์ต้องไม่ติดลบ" }, refused.Messages);
        });

        [Fact]
        public void Reports_OverviewsAndPeriodLists_ReadTheData() => Ui.Run(() =>
        {
            // The synced reading gives this room data in one month, which the period lists below
            // must find.
            int room = Data.Room(Data.RoomType());
            string tenant = Data.Tenant();
            Data.Contract(room, tenant);
            MeterReadingService.SyncMeterReadings(new[] { new MeterReadingDto { RoomId = room, YearMonth = "2025-12", WaterMeter = 3, ElectricMeter = 4 } });

            // The tenant report uses Thai column headers, ชื่อผู้เช่า for the tenant name and ห้อง
            // for the room, and shows the room number as R plus three digits.
            Assert.Equal("R" + room.ToString("000"), Data.Row(RoomRentalDataService.GetTenantReport(), "ชื่อผู้เช่า", "ผู้เช่า " + tenant)["ห้อง"]);
            Assert.NotEmpty(RoomRentalDataService.GetVacantRoomReport().Rows);
            Assert.NotEmpty(RoomRentalDataService.GetContractReport().Rows);
            Assert.NotEmpty(RoomRentalDataService.GetOutstandingPaymentReport().Rows);
            // Every overview, including the room overview filtered to vacant rooms, must return at
            // least one row once the rows above exist.
            foreach (Func<DataTable> overview in new Func<DataTable>[] { () => RoomRentalDataService.GetRoomOverview(), () => RoomRentalDataService.GetRoomOverview("ว่าง"),
                RoomRentalDataService.GetRoomSummary, RoomRentalDataService.GetRoomTypeOverview, RoomRentalDataService.GetTenantOverview,
                RoomRentalDataService.GetContractOverview, RoomRentalDataService.GetBillingOverview, RoomRentalDataService.GetPriceRateOverview })
                Assert.NotEmpty(overview().Rows);

            Assert.Contains(RoomRentalReportHelper.GetYearMonthList().Rows.Cast<DataRow>(), r => (string)r[0] == "2025-12");
            // Bill labels are the room number, a dash, then the tenant name.
            Assert.Contains(RoomRentalReportHelper.GetBillListByPeriod("2025-12").Rows.Cast<DataRow>(), r => (string)r["BillLabel"] == "R" + room.ToString("000") + " - ผู้เช่า " + tenant);
        });

        [Fact]
        public void DatabaseOperations_Calls_WorkThroughTheStandIn()
        {
            // TestConnection is expected to give only the connected-successfully text.
            var shown = Ui.Run(() => DatabaseOperations.TestConnection());
            Assert.Equal(new[] { "✅ เชื่อมต่อฐานข้อมูลสำเร็จ!" }, shown);
            shown = Ui.Run(() =>
            {
            // Counts are taken before and after, so rows left by other tests do not matter.
            int before = DatabaseOperations.CountTotalRooms();
            Assert.True(DatabaseOperations.InsertRoom("OPS-1", Data.RoomType(), 1000m, "ว่าง", 20m, 1, "A"));
            Assert.Equal(before + 1, DatabaseOperations.CountTotalRooms());
            Assert.Equal(before + 1, DatabaseOperations.GetAllRooms().Rows.Count);
            Assert.Contains(DatabaseOperations.GetRoomsByStatus("ว่าง").Rows.Cast<DataRow>(), r => (string)r["Room_Number"] == "OPS-1");
            Assert.True(DatabaseOperations.GetAverageRoomPrice() > 0);
            int room = Data.Room(Data.RoomType());
            Assert.True(DatabaseOperations.UpdateRoomStatus(room, "ไม่ว่าง"));
            Assert.Equal("ไม่ว่าง", Data.Scalar("SELECT Room_Status FROM tbl_Room WHERE Room_ID = @p0", room));
            Assert.True(DatabaseOperations.DeleteRoom(room));
            Assert.True(DatabaseOperations.TransactionExample());
            using (var grid = new System.Windows.Forms.DataGridView())
            {
                DatabaseOperations.BindDataToGrid(grid);
                // The grid is bound to a DataTable holding every room, so its row count equals the
                // room count.
                Assert.Equal(DatabaseOperations.CountTotalRooms(), ((DataTable)grid.DataSource).Rows.Count);
            }
            });
            // One success text is expected for each changing call, in call order: insert, status
            // update, delete, transaction.
            Assert.Equal(new[] { "✅ เพิ่มห้องใหม่สำเร็จ", "✅ อัปเดตสถานะสำเร็จ", "✅ ลบห้องสำเร็จ", "✅ Transaction สำเร็จ" }, shown);
        }
    }
}
