/*
 * Serves as the data layer for a room rental screen set: it reads grid data, dropdown options and
 * next-ID suggestions from SQL Server, and inserts, updates and deletes rooms, room types,
 * tenants, contracts, bills and the single price rate row. Reads go through ExecuteQuery, which
 * opens a connection, fills a DataTable and lets database errors propagate. Writes take a
 * Dictionary of field values, turn them into typed parameters with the Get* helpers and pass them
 * to ExecuteCommand, which reports the outcome as a bool plus an error message instead of
 * throwing. GetBillingAutoFillData chains two lookups on one connection to pre-fill a new bill,
 * and SaveBilling recomputes usage and totals before writing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace RentRoomVs2026_01
{
    /// <summary>
    /// Has no fields, and every method opens and disposes its own connection through
    /// DbHelper.GetConnection, so no state carries over between calls and they can run in any
    /// order.
    /// </summary>
    public static class RoomRentalCrudService
    {
        public static DataTable GetRoomManageData()
        {
            // The LEFT JOIN keeps rooms whose Room_TypeID matches no room type; those rows show
            // '-' as the type name. Text columns that are NULL show '-', while price, size, floor
            // and dates stay NULL, so grid code must still handle DBNull for those.
            string query = @"
                SELECT
                    r.Room_ID,
                    r.Room_Number,
                    r.Room_TypeID,
                    ISNULL(rt.Room_TypeName, N'-') AS RoomTypeName,
                    r.Room_Price,
                    ISNULL(r.Room_Status, N'-') AS Room_Status,
                    r.Room_Size,
                    r.Room_Floor,
                    ISNULL(r.Room_BuildingName, N'-') AS Room_BuildingName,
                    ISNULL(r.Room_Remark, N'-') AS Room_Remark,
                    r.Date_Create,
                    r.Date_Update
                FROM tbl_Room r
                LEFT JOIN tbl_RoomType rt ON rt.Room_TypeID = r.Room_TypeID
                ORDER BY r.Room_Number";

            return ExecuteQuery(query);
        }

        public static DataTable GetRoomTypeManageData()
        {
            // COUNT(r.Room_ID) counts only joined rooms, so a type with no rooms shows 0 rather
            // than the 1 that COUNT(*) would give for the LEFT JOIN's empty row. Every
            // non-aggregated column is listed in the GROUP BY, so each type still yields exactly
            // one row.
            string query = @"
                SELECT
                    rt.Room_TypeID,
                    rt.Room_TypeName,
                    ISNULL(rt.Room_Description, N'-') AS Room_Description,
                    COUNT(r.Room_ID) AS RoomCount,
                    rt.Date_Create,
                    rt.Date_Update
                FROM tbl_RoomType rt
                LEFT JOIN tbl_Room r ON r.Room_TypeID = rt.Room_TypeID
                GROUP BY rt.Room_TypeID, rt.Room_TypeName, rt.Room_Description, rt.Date_Create, rt.Date_Update
                ORDER BY rt.Room_TypeID";

            return ExecuteQuery(query);
        }

        public static DataTable GetTenantManageData()
        {
            // OUTER APPLY with TOP 1 and ORDER BY AID DESC takes, for each tenant, the contract
            // with the highest AID, so the grid shows one row per tenant. A tenant with no
            // contract is still listed, with '-' for contract number and room.
            string query = @"
                SELECT
                    t.AID,
                    t.Ten_ID,
                    ISNULL(t.Ten_Name, N'-') AS Ten_Name,
                    ISNULL(t.Ten_Phone, N'-') AS Ten_Phone,
                    ISNULL(t.Ten_Email, N'-') AS Ten_Email,
                    ISNULL(t.Ten_IDCardNumber, N'-') AS Ten_IDCardNumber,
                    ISNULL(t.Ten_Address, N'-') AS Ten_Address,
                    ISNULL(t.Ten_Occupation, N'-') AS Ten_Occupation,
                    ISNULL(t.Ten_National, N'-') AS Ten_National,
                    ISNULL(t.Ten_EmergencyContactName, N'-') AS Ten_EmergencyContactName,
                    ISNULL(t.Ten_EmergencyContactPhone, N'-') AS Ten_EmergencyContactPhone,
                    ISNULL(t.Ten_status, N'-') AS Ten_status,
                    t.Date_Contact,
                    t.Date_Create,
                    t.Date_Update,
                    ISNULL(c.Contract_Number, N'-') AS Contract_Number,
                    ISNULL(r.Room_Number, N'-') AS Room_Number,
                    t.Ten_picture
                FROM tbl_Tenants t
                OUTER APPLY (
                    SELECT TOP 1 Contract_Number, Room_ID
                    FROM tbl_Contracts
                    WHERE Ten_ID = t.Ten_ID
                    ORDER BY AID DESC
                ) c
                LEFT JOIN tbl_Room r ON r.Room_ID = c.Room_ID
                ORDER BY t.Ten_ID";

            return ExecuteQuery(query);
        }

        public static DataTable GetContractManageData()
        {
            // Both joins are LEFT, so a contract still appears when its Room_ID or Ten_ID no
            // longer matches a row; the room number or tenant name then shows '-'.
            string query = @"
                SELECT
                    c.AID,
                    c.Contract_ID,
                    ISNULL(c.Contract_Number, N'-') AS Contract_Number,
                    c.Room_ID,
                    ISNULL(r.Room_Number, N'-') AS Room_Number,
                    c.Ten_ID,
                    ISNULL(t.Ten_Name, N'-') AS Ten_Name,
                    c.Date_Contact,
                    c.DepositeAmount,
                    c.RentalAmount,
                    c.WaterRate,
                    c.ElectricityRate,
                    c.Common_area_fees,
                    c.Waste_disposal_fees,
                    c.Parking_fees,
                    c.Other_fees,
                    c.Day_of_pay,
                    ISNULL(c.Contract_Status, N'-') AS Contract_Status,
                    c.Date_Out,
                    ISNULL(c.Contract_Remark, N'-') AS Contract_Remark,
                    c.Contract_picture,
                    c.Date_Create,
                    c.Date_Update
                FROM tbl_Contracts c
                LEFT JOIN tbl_Room r ON r.Room_ID = c.Room_ID
                LEFT JOIN tbl_Tenants t ON t.Ten_ID = c.Ten_ID
                ORDER BY c.Contract_ID";

            return ExecuteQuery(query);
        }

        public static DataTable GetBillingManageData()
        {
            // The CASE maps the three listed status spellings to one display value, maps NULL or
            // empty to '-', and passes any other status through unchanged. YearMonth sorts as
            // text, descending, and rooms within a month sort by Room_Number.
            string query = @"
                SELECT
                    p.AID,
                    p.Room_ID,
                    ISNULL(r.Room_Number, N'-') AS Room_Number,
                    ISNULL(p.YearMonth, N'-') AS YearMonth,
                    p.Ten_ID,
                    ISNULL(t.Ten_Name, N'-') AS Ten_Name,
                    p.RentalAmount,
                    p.PreviousWaterMeterReading,
                    p.CurrentWaterMeterReading,
                    p.WaterUsage,
                    p.WaterRate,
                    p.TotalWaterCost,
                    p.PreviousElectricMeterReading,
                    p.CurrentElectricMeterReading,
                    p.ElectricityUsage,
                    p.ElectricityRate,
                    p.TotalElectricityCost,
                    p.Common_area_fees,
                    p.Waste_disposal_fees,
                    p.Parking_fees,
                    p.Other_fees,
                    p.TotalAmount,
                    p.TotalAmount_tare,
                    p.TotalAmount_net,
                    ISNULL(p.Process_Remark, N'-') AS Process_Remark,
                    p.Process_Date,
                    CASE 
                        WHEN ISNULL(p.PaymentStatus, N'') IN (N'จำนแล้ว', N'ชำระแล้ว', N'Paid') THEN N'จ่ายแล้ว'
                        WHEN ISNULL(p.PaymentStatus, N'') = N'' THEN N'-'
                        ELSE p.PaymentStatus
                    END AS PaymentStatus,
                    p.PaymentDate,
                    p.Date_Create,
                    p.Date_Update
                FROM tbl_Process p
                LEFT JOIN tbl_Room r ON r.Room_ID = p.Room_ID
                LEFT JOIN tbl_Tenants t ON t.Ten_ID = p.Ten_ID
                ORDER BY p.YearMonth DESC, r.Room_Number";

            return ExecuteQuery(query);
        }

        public static DataTable GetPriceRateManageData()
        {
            // The constant Row_ID of 1 gives the grid a key column, since no ID column is selected
            // from tbl_PriceRate. If more than one row existed, every row would share Row_ID 1.
            string query = @"
                SELECT
                    1 AS Row_ID,
                    WaterRate,
                    ElectricityRate,
                    Common_area_fees,
                    Waste_disposal_fees,
                    Parking_fees,
                    Other_fees,
                    Date_Create,
                    Date_Update
                FROM tbl_PriceRate";

            return ExecuteQuery(query);
        }

        /// <summary>
        /// The room type, room and tenant option lists all go through LoadLookupItems, pairing an
        /// ID column as Value with a display column as Text; rooms sort by number and tenants by
        /// name.
        /// </summary>
        public static List<LookupItem> GetRoomTypeOptions()
        {
            return LoadLookupItems("SELECT Room_TypeID, Room_TypeName FROM tbl_RoomType ORDER BY Room_TypeID", "Room_TypeID", "Room_TypeName");
        }

        public static List<LookupItem> GetRoomOptions()
        {
            return LoadLookupItems("SELECT Room_ID, Room_Number FROM tbl_Room ORDER BY Room_Number", "Room_ID", "Room_Number");
        }

        public static List<LookupItem> GetTenantOptions()
        {
            return LoadLookupItems("SELECT Ten_ID, Ten_Name FROM tbl_Tenants ORDER BY Ten_Name", "Ten_ID", "Ten_Name");
        }

        /// <summary>
        /// The next ID is MAX+1 read at call time; two users asking before either saves get the
        /// same value, and the insert then depends on the table's key to reject the duplicate. An
        /// empty table yields "1".
        /// </summary>
        public static string GetNextRoomId()
        {
            return ExecuteQuery("SELECT ISNULL(MAX(Room_ID),0)+1 FROM tbl_Room").Rows[0][0].ToString();
        }

        /// <summary>
        /// Uses the same MAX+1 rule as GetNextRoomId, for room type IDs; an empty table gives "1".
        /// </summary>
        public static string GetNextRoomTypeId()
        {
            return ExecuteQuery("SELECT ISNULL(MAX(Room_TypeID),0)+1 FROM tbl_RoomType").Rows[0][0].ToString();
        }

        /// <summary>
        /// Tenant IDs are taken as one letter followed by digits. The numeric part of the largest
        /// one plus 1 is padded to at least three digits, so T007 gives T008, T999 gives T1000 and
        /// an empty table gives T001. Any Ten_ID whose tail is not numeric makes the CAST fail and
        /// the call throw.
        /// </summary>
        public static string GetNextTenantId()
        {
            int next = Convert.ToInt32(ExecuteQuery("SELECT ISNULL(MAX(CAST(SUBSTRING(Ten_ID,2,LEN(Ten_ID)) AS INT)),0)+1 FROM tbl_Tenants").Rows[0][0]);
            return "T" + next.ToString("000");
        }

        /// <summary>
        /// Uses the same MAX+1 rule for contract IDs; the result is the cell value converted to a
        /// string, so the caller gets text even though Contract_ID is saved through GetRequiredInt.
        /// </summary>
        public static string GetNextContractId()
        {
            return ExecuteQuery("SELECT ISNULL(MAX(Contract_ID),0)+1 FROM tbl_Contracts").Rows[0][0].ToString();
        }

        public static List<LookupItem> GetBillingYearMonthOptions()
        {
            var result = new List<LookupItem>();
            // The "ทั้งหมด" entry is always first, ahead of the real periods, and is used as the
            // no-filter choice.
            result.Add(new LookupItem { Value = "ทั้งหมด", Text = "ทั้งหมด" });

            // Periods are sorted as text in descending order, which gives newest first only while
            // every YearMonth uses the same zero-padded format.
            DataTable table = ExecuteQuery(@"SELECT DISTINCT YearMonth FROM tbl_Process WHERE YearMonth IS NOT NULL ORDER BY YearMonth DESC");
            // A YearMonth that is empty or whitespace but not NULL passes the SQL filter and is
            // dropped here, so only periods with visible text follow the no-filter entry.
            foreach (DataRow row in table.Rows)
            {
                string ym = Convert.ToString(row[0]);
                if (!string.IsNullOrWhiteSpace(ym))
                {
                    result.Add(new LookupItem { Value = ym, Text = ym });
                }
            }

            return result;
        }

        /// <summary>
        /// Builds default values for a new bill. Both arguments may be null or empty; with neither,
        /// no contract matches and the result holds only zeros and the given IDs. With a yearMonth,
        /// the previous readings come from a bill of an earlier month.
        /// </summary>
        public static BillingAutoFillData GetBillingAutoFillData(int? roomId, string tenantId, string yearMonth = null)
        {
            // Starts with null RoomId and TenantId and all amounts and readings at 0; whatever the
            // two lookups below do not fill keeps these values.
            var data = new BillingAutoFillData();

            // Both queries share this one connection, and their order matters: the meter lookup
            // uses the room found by the contract lookup, so swapping them would lose the room
            // taken from a tenant-only match.
            using (SqlConnection conn = DbHelper.GetConnection())
            {
                conn.Open();

                // Picks one active contract (status 'เข้าแล้ว') matching the room or the tenant; a
                // room match sorts before a tenant-only match, then the newest contract date
                // (falling back to Date_Create), then the highest AID. Each contract field left
                // NULL falls back to the single tbl_PriceRate row (NULL while none is saved), and
                // rent falls back to the room's price, then 0.
                const string contractQuery = @"
                    SELECT TOP 1
                        c.Room_ID,
                        c.Ten_ID,
                        ISNULL(c.RentalAmount, ISNULL(r.Room_Price, 0)) AS RentalAmount,
                        ISNULL(c.WaterRate, pr.WaterRate) AS WaterRate,
                        ISNULL(c.ElectricityRate, pr.ElectricityRate) AS ElectricityRate,
                        ISNULL(c.Common_area_fees, pr.Common_area_fees) AS Common_area_fees,
                        ISNULL(c.Waste_disposal_fees, pr.Waste_disposal_fees) AS Waste_disposal_fees,
                        ISNULL(c.Parking_fees, pr.Parking_fees) AS Parking_fees,
                        ISNULL(c.Other_fees, pr.Other_fees) AS Other_fees
                    FROM tbl_Contracts c
                    LEFT JOIN tbl_Room r ON r.Room_ID = c.Room_ID
                    LEFT JOIN tbl_PriceRate pr ON 1 = 1
                    WHERE c.Contract_Status = N'เข้าแล้ว'
                      AND ((@Room_ID IS NOT NULL AND c.Room_ID = @Room_ID)
                        OR (@Ten_ID <> N'' AND c.Ten_ID = @Ten_ID))
                    ORDER BY CASE WHEN @Room_ID IS NOT NULL AND c.Room_ID = @Room_ID THEN 0 ELSE 1 END,
                             CASE WHEN @Ten_ID <> N'' AND c.Ten_ID = @Ten_ID THEN 0 ELSE 1 END,
                             ISNULL(c.Date_Contact, c.Date_Create) DESC,
                             c.AID DESC";

                using (SqlCommand command = new SqlCommand(contractQuery, conn))
                {
                    // A null roomId is sent as DBNull, which makes "@Room_ID IS NOT NULL" false in
                    // the query and turns the room match off.
                    command.Parameters.AddWithValue("@Room_ID", (object)roomId ?? DBNull.Value);
                    // A null tenant is sent as an empty string so the "@Ten_ID <> N''" test in the
                    // query switches the tenant match off instead of comparing against NULL.
                    command.Parameters.AddWithValue("@Ten_ID", tenantId ?? string.Empty);

                    // Only the first row is read; the query's TOP 1 returns at most one, and when
                    // none matches the data object is left as it was.
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // When the contract row lacks a value, the caller's own room and
                            // tenant are kept, so a lookup that finds nothing still returns what
                            // was passed in.
                            data.RoomId = reader["Room_ID"] == DBNull.Value ? roomId : Convert.ToInt32(reader["Room_ID"]);
                            data.TenantId = reader["Ten_ID"] == DBNull.Value ? tenantId : Convert.ToString(reader["Ten_ID"]);
                            // RentalAmount is already coalesced to 0 in SQL, but the rates and
                            // fees come from tbl_PriceRate when the contract has NULL, and they
                            // are NULL again when no price rate row exists; those reach 0m here.
                            data.RentalAmount = reader["RentalAmount"] == DBNull.Value ? 0m : Convert.ToDecimal(reader["RentalAmount"]);
                            data.WaterRate = reader["WaterRate"] == DBNull.Value ? 0m : Convert.ToDecimal(reader["WaterRate"]);
                            data.ElectricityRate = reader["ElectricityRate"] == DBNull.Value ? 0m : Convert.ToDecimal(reader["ElectricityRate"]);
                            data.CommonAreaFees = reader["Common_area_fees"] == DBNull.Value ? 0m : Convert.ToDecimal(reader["Common_area_fees"]);
                            data.WasteDisposalFees = reader["Waste_disposal_fees"] == DBNull.Value ? 0m : Convert.ToDecimal(reader["Waste_disposal_fees"]);
                            data.ParkingFees = reader["Parking_fees"] == DBNull.Value ? 0m : Convert.ToDecimal(reader["Parking_fees"]);
                            data.OtherFees = reader["Other_fees"] == DBNull.Value ? 0m : Convert.ToDecimal(reader["Other_fees"]);
                        }
                    }
                }

                // Prefers the contract's room, then the caller's; 0 or a negative ID skips the
                // meter lookup and leaves both previous readings at 0.
                int effectiveRoomId = data.RoomId ?? roomId ?? 0;
                if (effectiveRoomId > 0)
                {
                    // The newest bill's current readings become the new bill's previous readings,
                    // ordered by Process_Date (or Date_Create when that is NULL) and then AID so
                    // ties resolve to the last inserted bill.
                    const string processQuery = @"
                        SELECT TOP 1
                            ISNULL(CurrentWaterMeterReading, 0) AS CurrentWaterMeterReading,
                            ISNULL(CurrentElectricMeterReading, 0) AS CurrentElectricMeterReading
                        FROM tbl_Process
                        WHERE Room_ID = @Room_ID AND (@YearMonth IS NULL OR YearMonth < @YearMonth)
                        ORDER BY ISNULL(Process_Date, Date_Create) DESC, AID DESC";

                    using (SqlCommand command = new SqlCommand(processQuery, conn))
                    {
                        command.Parameters.AddWithValue("@Room_ID", effectiveRoomId);
                        // A null yearMonth removes the month filter, so the newest bill of any
                        // month supplies the readings; with "2026-03", only bills whose YearMonth
                        // sorts before that text are considered.
                        command.Parameters.AddWithValue("@YearMonth", (object)yearMonth ?? DBNull.Value);
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // Readings are already coalesced to 0 in SQL, so these DBNull
                                // checks only matter if the query changes; without a matching bill
                                // both previous readings stay 0.
                                data.PreviousWaterMeterReading = reader["CurrentWaterMeterReading"] == DBNull.Value ? 0 : Convert.ToInt32(reader["CurrentWaterMeterReading"]);
                                data.PreviousElectricMeterReading = reader["CurrentElectricMeterReading"] == DBNull.Value ? 0 : Convert.ToInt32(reader["CurrentElectricMeterReading"]);
                            }
                        }
                    }
                }
            }

            // The caller receives a new object each time; nothing here is cached.
            return data;
        }

        /// <summary>
        /// Returns true only when a row was affected, so an edit whose Room_ID matches nothing
        /// returns false with an empty message. A missing required field throws inside the try and
        /// comes back as errorMessage.
        /// </summary>
        public static bool SaveRoom(Dictionary<string, object> values, bool isEdit, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                // The required fields are read before any SQL runs, so a missing or non-numeric
                // value throws into the catch and no connection is opened. Room_ID is required for
                // inserts as well, because the insert supplies it explicitly, for example from
                // GetNextRoomId.
                int roomId = GetRequiredInt(values, "Room_ID", "กรุณากรอกรหัสห้อง");
                string roomNumber = GetRequiredText(values, "Room_Number", "กรุณากรอกหมายเลขห้อง");
                int roomTypeId = GetRequiredInt(values, "Room_TypeID", "กรุณาเลือกประเภทห้อง");

                // The edit targets the row by Room_ID, so an edit cannot change a room's ID.
                // Inserts set Date_Create and updates set Date_Update, both from the server clock
                // through GETDATE().
                string sql = isEdit
                    ? @"UPDATE tbl_Room
                        SET Room_Number = @Room_Number,
                            Room_TypeID = @Room_TypeID,
                            Room_Price = @Room_Price,
                            Room_Status = @Room_Status,
                            Room_Size = @Room_Size,
                            Room_Floor = @Room_Floor,
                            Room_BuildingName = @Room_BuildingName,
                            Room_Remark = @Room_Remark,
                            Date_Update = GETDATE()
                        WHERE Room_ID = @Room_ID"
                    : @"INSERT INTO tbl_Room
                        (Room_ID, Room_Number, Room_TypeID, Room_Price, Room_Status, Room_Size, Room_Floor, Room_BuildingName, Room_Remark, Date_Create)
                        VALUES
                        (@Room_ID, @Room_Number, @Room_TypeID, @Room_Price, @Room_Status, @Room_Size, @Room_Floor, @Room_BuildingName, @Room_Remark, GETDATE())";

                // Optional fields never become NULL here: blank price, size and floor become 0,
                // blank building name and remark become an empty string, and a blank status takes
                // the fixed default text.
                return ExecuteCommand(
                    sql,
                    out errorMessage,
                    new SqlParameter("@Room_ID", roomId),
                    new SqlParameter("@Room_Number", roomNumber),
                    new SqlParameter("@Room_TypeID", roomTypeId),
                    new SqlParameter("@Room_Price", GetDecimal(values, "Room_Price")),
                    new SqlParameter("@Room_Status", GetText(values, "Room_Status", "ว่าง")),
                    new SqlParameter("@Room_Size", GetDecimal(values, "Room_Size")),
                    new SqlParameter("@Room_Floor", GetInt(values, "Room_Floor")),
                    new SqlParameter("@Room_BuildingName", GetText(values, "Room_BuildingName", "")),
                    new SqlParameter("@Room_Remark", GetText(values, "Room_Remark", "")));
            }
            catch (Exception ex)
            {
                // Only room saves pass the message through TranslateErrorMessage; the other save
                // methods return the raw exception text.
                errorMessage = RentRoomVs2026_01.Core.cs_accessories.TranslateErrorMessage(ex.Message);
                return false;
            }
        }

        public static bool DeleteRoom(object primaryKeyValue, out string errorMessage)
        {
            // primaryKeyValue is passed to the parameter without conversion, so its .NET type
            // decides the parameter's SQL type. A key that matches no row returns false with an
            // empty message.
            return ExecuteDelete("DELETE FROM tbl_Room WHERE Room_ID = @Id", "@Id", primaryKeyValue, out errorMessage);
        }

        public static bool SaveRoomType(Dictionary<string, object> values, bool isEdit, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                // Room_TypeID is required for both insert and update; the edit matches on it, so
                // the ID itself cannot be changed by an edit.
                int roomTypeId = GetRequiredInt(values, "Room_TypeID", "กรุณากรอกรหัสประเภทห้อง");

                string sql = isEdit
                    ? @"UPDATE tbl_RoomType
                        SET Room_TypeName = @Room_TypeName,
                            Room_Description = @Room_Description,
                            Date_Update = GETDATE()
                        WHERE Room_TypeID = @Room_TypeID"
                    : @"INSERT INTO tbl_RoomType
                        (Room_TypeID, Room_TypeName, Room_Description, Date_Create)
                        VALUES
                        (@Room_TypeID, @Room_TypeName, @Room_Description, GETDATE())";

                // The name check runs while the parameters are being built, after the SQL text is
                // chosen but still before any connection is opened, so a blank name returns its
                // message without touching the database.
                return ExecuteCommand(
                    sql,
                    out errorMessage,
                    new SqlParameter("@Room_TypeID", roomTypeId),
                    new SqlParameter("@Room_TypeName", GetRequiredText(values, "Room_TypeName", "กรุณากรอกชื่อประเภทห้อง")),
                    new SqlParameter("@Room_Description", GetText(values, "Room_Description", "")));
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        public static bool DeleteRoomType(object primaryKeyValue, out string errorMessage)
        {
            // Deleting uses Room_TypeID directly; any database error from ExecuteCommand comes
            // back in errorMessage.
            return ExecuteDelete("DELETE FROM tbl_RoomType WHERE Room_TypeID = @Id", "@Id", primaryKeyValue, out errorMessage);
        }

        public static bool SaveTenant(Dictionary<string, object> values, bool isEdit, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                // The edit targets the row by the internal AID and writes Ten_ID like any other
                // column, so unlike rooms a tenant's business ID can be changed by an edit. The
                // insert leaves AID out so the database assigns it.
                string sql = isEdit
                    ? @"UPDATE tbl_Tenants
                        SET Ten_ID = @Ten_ID,
                            Ten_Name = @Ten_Name,
                            Ten_Phone = @Ten_Phone,
                            Ten_Email = @Ten_Email,
                            Ten_IDCardNumber = @Ten_IDCardNumber,
                            Ten_Address = @Ten_Address,
                            Ten_Occupation = @Ten_Occupation,
                            Ten_National = @Ten_National,
                            Ten_EmergencyContactName = @Ten_EmergencyContactName,
                            Ten_EmergencyContactPhone = @Ten_EmergencyContactPhone,
                            Ten_picture = @Ten_picture,
                            Ten_status = @Ten_status,
                            Date_Contact = @Date_Contact,
                            Date_Update = GETDATE()
                        WHERE AID = @AID"
                    : @"INSERT INTO tbl_Tenants
                        (Ten_ID, Ten_Name, Ten_Phone, Ten_Email, Ten_IDCardNumber, Ten_Address, Ten_Occupation, Ten_National,
                         Ten_EmergencyContactName, Ten_EmergencyContactPhone, Ten_picture, Ten_status, Date_Contact, Date_Create)
                        VALUES
                        (@Ten_ID, @Ten_Name, @Ten_Phone, @Ten_Email, @Ten_IDCardNumber, @Ten_Address, @Ten_Occupation, @Ten_National,
                         @Ten_EmergencyContactName, @Ten_EmergencyContactPhone, @Ten_picture, @Ten_status, @Date_Contact, GETDATE())";

                // The parameters are built in order, so when several required fields are missing
                // the first one wins: a blank Ten_ID is reported ahead of a blank Ten_Name.
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@Ten_ID", GetRequiredText(values, "Ten_ID", "กรุณากรอกรหัสผู้เช่า")),
                    new SqlParameter("@Ten_Name", GetRequiredText(values, "Ten_Name", "กรุณากรอกชื่อผู้เช่า")),
                    new SqlParameter("@Ten_Phone", GetText(values, "Ten_Phone", "")),
                    new SqlParameter("@Ten_Email", GetText(values, "Ten_Email", "")),
                    new SqlParameter("@Ten_IDCardNumber", GetText(values, "Ten_IDCardNumber", "")),
                    new SqlParameter("@Ten_Address", GetText(values, "Ten_Address", "")),
                    new SqlParameter("@Ten_Occupation", GetText(values, "Ten_Occupation", "")),
                    new SqlParameter("@Ten_National", GetText(values, "Ten_National", "")),
                    new SqlParameter("@Ten_EmergencyContactName", GetText(values, "Ten_EmergencyContactName", "")),
                    new SqlParameter("@Ten_EmergencyContactPhone", GetText(values, "Ten_EmergencyContactPhone", "")),
                    new SqlParameter("@Ten_status", GetText(values, "Ten_status", "ใช้ห้องแล้ว")),
                    new SqlParameter("@Date_Contact", ToDbValue(GetNullableDate(values, "Date_Contact")))
                };

                byte[] tenantPicture = values.ContainsKey("Ten_picture") ? values["Ten_picture"] as byte[] : null;
                // Fixing the type to SqlDbType.Image keeps the parameter typed as binary even when
                // its value ends up as DBNull, where no type could be taken from the value.
                var tenantPictureParam = new SqlParameter("@Ten_picture", SqlDbType.Image);
                // A null, non-byte[] or empty picture is stored as NULL, so editing without a
                // picture clears any stored one.
                tenantPictureParam.Value = tenantPicture == null || tenantPicture.Length == 0 ? (object)DBNull.Value : tenantPicture;
                parameters.Add(tenantPictureParam);

                // AID is required only for edits, since inserts let the database assign it.
                if (isEdit)
                {
                    parameters.Add(new SqlParameter("@AID", GetRequiredInt(values, "AID", "ไม่พบรหัสภายในของผู้เช่า")));
                }

                return ExecuteCommand(sql, out errorMessage, parameters.ToArray());
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        public static bool DeleteTenant(object primaryKeyValue, out string errorMessage)
        {
            // Tenants are deleted by internal AID, not by Ten_ID; contracts and bills refer to
            // Ten_ID, and whether the database blocks or allows the delete depends on the tables,
            // with any error returned in errorMessage.
            return ExecuteDelete("DELETE FROM tbl_Tenants WHERE AID = @Id", "@Id", primaryKeyValue, out errorMessage);
        }

        public static bool SaveContract(Dictionary<string, object> values, bool isEdit, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                // As with tenants, the edit matches on AID, so Contract_ID, Room_ID and Ten_ID can
                // all be changed by an edit.
                string sql = isEdit
                    ? @"UPDATE tbl_Contracts
                        SET Contract_ID = @Contract_ID,
                            Contract_Number = @Contract_Number,
                            Room_ID = @Room_ID,
                            Ten_ID = @Ten_ID,
                            Date_Contact = @Date_Contact,
                            DepositeAmount = @DepositeAmount,
                            RentalAmount = @RentalAmount,
                            WaterRate = @WaterRate,
                            ElectricityRate = @ElectricityRate,
                            Common_area_fees = @Common_area_fees,
                            Waste_disposal_fees = @Waste_disposal_fees,
                            Parking_fees = @Parking_fees,
                            Other_fees = @Other_fees,
                            Day_of_pay = @Day_of_pay,
                            Contract_Status = @Contract_Status,
                            Date_Out = @Date_Out,
                            Contract_Remark = @Contract_Remark,
                            Contract_picture = @Contract_picture,
                            Date_Update = GETDATE()
                        WHERE AID = @AID"
                    : @"INSERT INTO tbl_Contracts
                        (Contract_ID, Contract_Number, Room_ID, Ten_ID, Date_Contact, DepositeAmount, RentalAmount, WaterRate, ElectricityRate,
                         Common_area_fees, Waste_disposal_fees, Parking_fees, Other_fees, Day_of_pay, Contract_Status, Date_Out, Contract_Remark, Contract_picture, Date_Create)
                        VALUES
                        (@Contract_ID, @Contract_Number, @Room_ID, @Ten_ID, @Date_Contact, @DepositeAmount, @RentalAmount, @WaterRate, @ElectricityRate,
                         @Common_area_fees, @Waste_disposal_fees, @Parking_fees, @Other_fees, @Day_of_pay, @Contract_Status, @Date_Out, @Contract_Remark, @Contract_picture, GETDATE())";

                // Contract_ID must be numeric because GetRequiredInt converts it, so the string
                // from GetNextContractId has to parse as an integer. Blank amounts and Day_of_pay
                // are stored as 0.
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@Contract_ID", GetRequiredInt(values, "Contract_ID", "กรุณากรอกรหัสสัญญา")),
                    new SqlParameter("@Contract_Number", GetRequiredText(values, "Contract_Number", "กรุณากรอกเลขที่สัญญา")),
                    new SqlParameter("@Room_ID", GetRequiredInt(values, "Room_ID", "กรุณาเลือกห้อง")),
                    new SqlParameter("@Ten_ID", GetRequiredText(values, "Ten_ID", "กรุณาเลือกผู้เช่า")),
                    new SqlParameter("@Date_Contact", ToDbValue(GetNullableDate(values, "Date_Contact"))),
                    new SqlParameter("@DepositeAmount", GetDecimal(values, "DepositeAmount")),
                    new SqlParameter("@RentalAmount", GetDecimal(values, "RentalAmount")),
                    new SqlParameter("@WaterRate", GetDecimal(values, "WaterRate")),
                    new SqlParameter("@ElectricityRate", GetDecimal(values, "ElectricityRate")),
                    new SqlParameter("@Common_area_fees", GetDecimal(values, "Common_area_fees")),
                    new SqlParameter("@Waste_disposal_fees", GetDecimal(values, "Waste_disposal_fees")),
                    new SqlParameter("@Parking_fees", GetDecimal(values, "Parking_fees")),
                    new SqlParameter("@Other_fees", GetDecimal(values, "Other_fees")),
                    new SqlParameter("@Day_of_pay", GetInt(values, "Day_of_pay")),
                    new SqlParameter("@Contract_Status", GetText(values, "Contract_Status", "เข้าแล้ว")),
                    new SqlParameter("@Date_Out", ToDbValue(GetNullableDate(values, "Date_Out"))),
                    new SqlParameter("@Contract_Remark", GetText(values, "Contract_Remark", ""))
                };

                // Follows the tenant picture rule: an absent, non-byte[] or empty picture is
                // written as NULL, so an edit without a picture clears the stored one.
                byte[] contractPicture = values.ContainsKey("Contract_picture") ? values["Contract_picture"] as byte[] : null;
                var contractPictureParam = new SqlParameter("@Contract_picture", SqlDbType.Image);
                contractPictureParam.Value = contractPicture == null || contractPicture.Length == 0 ? (object)DBNull.Value : contractPicture;
                parameters.Add(contractPictureParam);

                if (isEdit)
                {
                    // AID is required only on edit, where it is the WHERE key; an insert without
                    // it is valid.
                    parameters.Add(new SqlParameter("@AID", GetRequiredInt(values, "AID", "ไม่พบรหัสภายในของสัญญา")));
                }

                return ExecuteCommand(sql, out errorMessage, parameters.ToArray());
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        public static bool DeleteContract(object primaryKeyValue, out string errorMessage)
        {
            // Contracts are deleted by internal AID; bills in tbl_Process refer to rooms and
            // tenants rather than to a contract, so nothing in this query touches them.
            return ExecuteDelete("DELETE FROM tbl_Contracts WHERE AID = @Id", "@Id", primaryKeyValue, out errorMessage);
        }

        public static bool SaveBilling(Dictionary<string, object> values, bool isEdit, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                // Blank readings read as 0 through GetInt; a non-numeric reading throws here,
                // before the required-field checks further down.
                int previousWater = GetInt(values, "PreviousWaterMeterReading");
                int currentWater = GetInt(values, "CurrentWaterMeterReading");
                // Usage is clamped at zero, so a current reading below the previous one (for
                // example, after a meter reset) bills 0 units rather than a negative amount.
                // Example: previous 120, current 135, rate 18 gives usage 15 and cost 270.
                int waterUsage = Math.Max(0, currentWater - previousWater);
                decimal waterRate = GetDecimal(values, "WaterRate");
                // Usage is an int and the rate a decimal, so the product is computed in decimal
                // without rounding to whole units.
                decimal totalWaterCost = waterUsage * waterRate;

                int previousElectric = GetInt(values, "PreviousElectricMeterReading");
                int currentElectric = GetInt(values, "CurrentElectricMeterReading");
                int electricUsage = Math.Max(0, currentElectric - previousElectric);
                decimal electricityRate = GetDecimal(values, "ElectricityRate");
                decimal totalElectricityCost = electricUsage * electricityRate;

                // Each fee is taken as entered, blank meaning 0; none of them is multiplied by
                // anything.
                decimal rentalAmount = GetDecimal(values, "RentalAmount");
                decimal commonAreaFees = GetDecimal(values, "Common_area_fees");
                decimal wasteDisposalFees = GetDecimal(values, "Waste_disposal_fees");
                decimal parkingFees = GetDecimal(values, "Parking_fees");
                decimal otherFees = GetDecimal(values, "Other_fees");

                // The totals are always recomputed here from the parts, so totals sent in by the
                // caller are ignored. Example: rent 3000 + water 270 + electricity 560 + fees 200
                // = 4030; with a tare of 30 the net is 4000.
                decimal totalAmount = rentalAmount + totalWaterCost + totalElectricityCost + commonAreaFees + wasteDisposalFees + parkingFees + otherFees;
                // The tare comes from the caller and is subtracted as is, so a tare larger than
                // the total gives a negative net amount.
                decimal totalAmountTare = GetDecimal(values, "TotalAmount_tare");
                decimal totalAmountNet = totalAmount - totalAmountTare;

                // The insert omits AID, which the database assigns, and the update matches on AID,
                // so Room_ID, YearMonth and Ten_ID can be moved to another period or room by an
                // edit.
                string sql = isEdit
                    ? @"UPDATE tbl_Process
                        SET Room_ID = @Room_ID,
                            YearMonth = @YearMonth,
                            Ten_ID = @Ten_ID,
                            RentalAmount = @RentalAmount,
                            PreviousWaterMeterReading = @PreviousWaterMeterReading,
                            CurrentWaterMeterReading = @CurrentWaterMeterReading,
                            WaterUsage = @WaterUsage,
                            WaterRate = @WaterRate,
                            TotalWaterCost = @TotalWaterCost,
                            PreviousElectricMeterReading = @PreviousElectricMeterReading,
                            CurrentElectricMeterReading = @CurrentElectricMeterReading,
                            ElectricityUsage = @ElectricityUsage,
                            ElectricityRate = @ElectricityRate,
                            TotalElectricityCost = @TotalElectricityCost,
                            Common_area_fees = @Common_area_fees,
                            Waste_disposal_fees = @Waste_disposal_fees,
                            Parking_fees = @Parking_fees,
                            Other_fees = @Other_fees,
                            TotalAmount = @TotalAmount,
                            TotalAmount_tare = @TotalAmount_tare,
                            TotalAmount_net = @TotalAmount_net,
                            Process_Remark = @Process_Remark,
                            Process_Date = @Process_Date,
                            PaymentStatus = @PaymentStatus,
                            PaymentDate = @PaymentDate,
                            Date_Update = GETDATE()
                        WHERE AID = @AID"
                    : @"INSERT INTO tbl_Process
                        (Room_ID, YearMonth, Ten_ID, RentalAmount, PreviousWaterMeterReading, CurrentWaterMeterReading, WaterUsage, WaterRate,
                         TotalWaterCost, PreviousElectricMeterReading, CurrentElectricMeterReading, ElectricityUsage, ElectricityRate,
                         TotalElectricityCost, Common_area_fees, Waste_disposal_fees, Parking_fees, Other_fees, TotalAmount,
                         TotalAmount_tare, TotalAmount_net, Process_Remark, Process_Date, PaymentStatus, PaymentDate, Date_Create)
                        VALUES
                        (@Room_ID, @YearMonth, @Ten_ID, @RentalAmount, @PreviousWaterMeterReading, @CurrentWaterMeterReading, @WaterUsage, @WaterRate,
                         @TotalWaterCost, @PreviousElectricMeterReading, @CurrentElectricMeterReading, @ElectricityUsage, @ElectricityRate,
                         @TotalElectricityCost, @Common_area_fees, @Waste_disposal_fees, @Parking_fees, @Other_fees, @TotalAmount,
                         @TotalAmount_tare, @TotalAmount_net, @Process_Remark, @Process_Date, @PaymentStatus, @PaymentDate, GETDATE())";

                // Room_ID, YearMonth and Ten_ID are checked only here, after all the arithmetic,
                // so a bad meter reading is reported before a missing room.
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@Room_ID", GetRequiredInt(values, "Room_ID", "กรุณาเลือกห้อง")),
                    new SqlParameter("@YearMonth", GetRequiredText(values, "YearMonth", "กรุณากรอกงวดบิล เช่น 2026-01")),
                    new SqlParameter("@Ten_ID", GetRequiredText(values, "Ten_ID", "กรุณาเลือกผู้เช่า")),
                    new SqlParameter("@RentalAmount", rentalAmount),
                    new SqlParameter("@PreviousWaterMeterReading", previousWater),
                    new SqlParameter("@CurrentWaterMeterReading", currentWater),
                    new SqlParameter("@WaterUsage", waterUsage),
                    new SqlParameter("@WaterRate", waterRate),
                    new SqlParameter("@TotalWaterCost", totalWaterCost),
                    new SqlParameter("@PreviousElectricMeterReading", previousElectric),
                    new SqlParameter("@CurrentElectricMeterReading", currentElectric),
                    new SqlParameter("@ElectricityUsage", electricUsage),
                    new SqlParameter("@ElectricityRate", electricityRate),
                    new SqlParameter("@TotalElectricityCost", totalElectricityCost),
                    new SqlParameter("@Common_area_fees", commonAreaFees),
                    new SqlParameter("@Waste_disposal_fees", wasteDisposalFees),
                    new SqlParameter("@Parking_fees", parkingFees),
                    new SqlParameter("@Other_fees", otherFees),
                    new SqlParameter("@TotalAmount", totalAmount),
                    new SqlParameter("@TotalAmount_tare", totalAmountTare),
                    new SqlParameter("@TotalAmount_net", totalAmountNet),
                    new SqlParameter("@Process_Remark", GetText(values, "Process_Remark", "")),
                    new SqlParameter("@Process_Date", ToDbValue(GetNullableDate(values, "Process_Date") ?? DateTime.Today)),
                    new SqlParameter("@PaymentStatus", GetText(values, "PaymentStatus", "ยังไม่ชำระ")),
                    new SqlParameter("@PaymentDate", ToDbValue(GetNullableDate(values, "PaymentDate")))
                };

                if (isEdit)
                {
                    // On edit the bill is found by AID; an AID that matches no row makes
                    // ExecuteCommand return false with an empty message.
                    parameters.Add(new SqlParameter("@AID", GetRequiredInt(values, "AID", "ไม่พบรหัสภายในของบิล")));
                }

                return ExecuteCommand(sql, out errorMessage, parameters.ToArray());
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        public static bool DeleteBilling(object primaryKeyValue, out string errorMessage)
        {
            // Bills are deleted by AID; because GetBillingAutoFillData reads earlier bills for
            // meter readings, deleting the latest bill makes the next pre-fill use the one before
            // it.
            return ExecuteDelete("DELETE FROM tbl_Process WHERE AID = @Id", "@Id", primaryKeyValue, out errorMessage);
        }

        public static bool SavePriceRate(Dictionary<string, object> values, bool isEdit, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                // The table is kept to one row: the UPDATE has no WHERE, so it rewrites every row
                // that exists. isEdit is not used; whether a row already exists decides between
                // update and insert.
                string sql = HasPriceRateRecord()
                    ? @"UPDATE tbl_PriceRate
                        SET WaterRate = @WaterRate,
                            ElectricityRate = @ElectricityRate,
                            Common_area_fees = @Common_area_fees,
                            Waste_disposal_fees = @Waste_disposal_fees,
                            Parking_fees = @Parking_fees,
                            Other_fees = @Other_fees,
                            Date_Update = GETDATE()"
                    : @"INSERT INTO tbl_PriceRate
                        (WaterRate, ElectricityRate, Common_area_fees, Waste_disposal_fees, Parking_fees, Other_fees, Date_Create)
                        VALUES
                        (@WaterRate, @ElectricityRate, @Common_area_fees, @Waste_disposal_fees, @Parking_fees, @Other_fees, GETDATE())";

                // Blank rates and fees are stored as 0, not NULL. In GetBillingAutoFillData a
                // contract field falls back to this row only when the contract field is NULL, so a
                // stored 0 here still reaches the bill when the contract is NULL.
                return ExecuteCommand(
                    sql,
                    out errorMessage,
                    new SqlParameter("@WaterRate", GetDecimal(values, "WaterRate")),
                    new SqlParameter("@ElectricityRate", GetDecimal(values, "ElectricityRate")),
                    new SqlParameter("@Common_area_fees", GetDecimal(values, "Common_area_fees")),
                    new SqlParameter("@Waste_disposal_fees", GetDecimal(values, "Waste_disposal_fees")),
                    new SqlParameter("@Parking_fees", GetDecimal(values, "Parking_fees")),
                    new SqlParameter("@Other_fees", GetDecimal(values, "Other_fees")));
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Counts rows on a separate connection from the write that follows, so the check and the
        /// write are two independent round trips.
        /// </summary>
        private static bool HasPriceRateRecord()
        {
            try
            {
                using (SqlConnection conn = DbHelper.GetConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand("SELECT COUNT(*) FROM tbl_PriceRate", conn))
                    {
                        return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                    }
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Unlike ExecuteCommand this has no try/catch, so connection and SQL errors reach the
        /// caller; all the Get*ManageData, option and next-ID methods therefore throw on database
        /// failure.
        /// </summary>
        private static DataTable ExecuteQuery(string query, params SqlParameter[] parameters)
        {
            DataTable dt = new DataTable();
            using (SqlConnection conn = DbHelper.GetConnection())
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    if (parameters != null && parameters.Length > 0)
                    {
                        cmd.Parameters.AddRange(parameters);
                    }

                    using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                    {
                        // Fill loads every row into memory before the connection closes, so the
                        // returned table no longer depends on the connection.
                        adapter.Fill(dt);
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// Value keeps the raw column object (int or string), so callers must compare it by type
        /// rather than as text.
        /// </summary>
        private static List<LookupItem> LoadLookupItems(string query, string valueColumn, string textColumn)
        {
            var list = new List<LookupItem>();
            DataTable rows = ExecuteQuery(query);

            // Each row becomes one item in query order; an empty table gives an empty list, and a
            // NULL text cell becomes an empty string through Convert.ToString.
            foreach (DataRow row in rows.Rows)
            {
                list.Add(new LookupItem
                {
                    Value = row[valueColumn],
                    Text = Convert.ToString(row[textColumn])
                });
            }

            return list;
        }

        private static bool ExecuteDelete(string sql, string parameterName, object parameterValue, out string errorMessage)
        {
            // Wraps the single key value in one parameter; an unmatched key gives false with an
            // empty message, while a database error gives false with the exception text.
            return ExecuteCommand(sql, out errorMessage, new SqlParameter(parameterName, parameterValue));
        }

        /// <summary>
        /// Each call opens and closes its own connection and uses no transaction, so a save is one
        /// statement committed on its own. The SqlParameter objects are added as given, and each
        /// Save method builds new ones per call.
        /// </summary>
        private static bool ExecuteCommand(string sql, out string errorMessage, params SqlParameter[] parameters)
        {
            errorMessage = string.Empty;

            try
            {
                using (SqlConnection conn = DbHelper.GetConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        if (parameters != null && parameters.Length > 0)
                        {
                            cmd.Parameters.AddRange(parameters);
                        }

                        // Success means at least one row was affected; a statement that matches
                        // nothing returns false with no message. Exceptions are turned into the
                        // message instead of propagating.
                        return cmd.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Used for the date fields: null or blank becomes DBNull, while a real DateTime always
        /// passes through because its text is never blank.
        /// </summary>
        private static object ToDbValue(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }

            // Blank strings become NULL, so both an empty field and a null map to a database NULL.
            return string.IsNullOrWhiteSpace(Convert.ToString(value)) ? (object)DBNull.Value : value;
        }

        /// <summary>
        /// GetText already turns whitespace into the empty default, so whitespace-only input counts
        /// as missing and the given message is thrown for the Save method's catch to return.
        /// </summary>
        private static string GetRequiredText(Dictionary<string, object> values, string key, string errorMessage)
        {
            string result = GetText(values, key);
            if (string.IsNullOrWhiteSpace(result))
            {
                throw new InvalidOperationException(errorMessage);
            }

            return result;
        }

        /// <summary>
        /// Values are trimmed, and null, DBNull, a missing key or whitespace all fall back to
        /// defaultValue.
        /// </summary>
        private static string GetText(Dictionary<string, object> values, string key, string defaultValue = "")
        {
            // TryGetValue keeps a missing key from throwing; a missing key and a NULL value are
            // treated alike.
            object value;
            if (!values.TryGetValue(key, out value) || value == null || value == DBNull.Value)
            {
                return defaultValue;
            }

            // Trimming happens before the blank test, so "  A101  " is stored as "A101" and "   "
            // falls back to the default.
            string text = Convert.ToString(value).Trim();
            return string.IsNullOrWhiteSpace(text) ? defaultValue : text;
        }

        private static int GetRequiredInt(Dictionary<string, object> values, string key, string errorMessage)
        {
            object value;
            // Any value whose text is blank counts as missing. Example: "12" gives 12, "" or " "
            // throws the given message, and "12a" fails in Convert.ToInt32.
            if (!values.TryGetValue(key, out value) || value == null || value == DBNull.Value || string.IsNullOrWhiteSpace(Convert.ToString(value)))
            {
                throw new InvalidOperationException(errorMessage);
            }

            // Convert.ToInt32 throws on non-numeric text; callers catch this and report the
            // exception message in place of the supplied one.
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// A missing or blank value reads as 0, while non-numeric text throws.
        /// </summary>
        private static int GetInt(Dictionary<string, object> values, string key)
        {
            object value;
            // Follows GetRequiredInt's test but returns 0 for a missing value instead of throwing,
            // so an optional number the user left blank is saved as 0.
            if (!values.TryGetValue(key, out value) || value == null || value == DBNull.Value || string.IsNullOrWhiteSpace(Convert.ToString(value)))
            {
                return 0;
            }

            return Convert.ToInt32(value);
        }

        /// <summary>
        /// A missing or blank value reads as 0, while non-numeric text throws. Parsing uses the
        /// current culture.
        /// </summary>
        private static decimal GetDecimal(Dictionary<string, object> values, string key)
        {
            object value;
            // Example: "18.5" gives 18.5 where the current culture uses a dot for decimals, and ""
            // gives 0m.
            if (!values.TryGetValue(key, out value) || value == null || value == DBNull.Value || string.IsNullOrWhiteSpace(Convert.ToString(value)))
            {
                return 0m;
            }

            return Convert.ToDecimal(value);
        }

        /// <summary>
        /// Text that fails to parse yields null rather than an error, so a bad date is silently
        /// stored as NULL, or as today for Process_Date.
        /// </summary>
        private static DateTime? GetNullableDate(Dictionary<string, object> values, string key)
        {
            object value;
            // A missing key or NULL yields null, which ToDbValue turns into a database NULL.
            if (!values.TryGetValue(key, out value) || value == null || value == DBNull.Value)
            {
                return null;
            }

            // A boxed DateTime is returned without parsing, so values set by a date picker skip
            // culture-dependent text parsing.
            if (value is DateTime)
            {
                return (DateTime)value;
            }

            DateTime parsed;
            // Text is parsed with the current culture, so the same string can be read as a
            // different date under another regional setting.
            return DateTime.TryParse(Convert.ToString(value), out parsed) ? parsed : (DateTime?)null;
        }

        /// <summary>
        /// Holds values for pre-filling a new bill. Amounts default to 0 when no active contract or
        /// earlier bill is found.
        /// </summary>
        public sealed class BillingAutoFillData
        {
            /// <summary>
            /// RoomId and TenantId are set only when an active contract row is read; when none
            /// matches they stay null, whatever arguments were passed.
            /// </summary>
            public int? RoomId { get; set; }
            public string TenantId { get; set; }
            public decimal RentalAmount { get; set; }
            /// <summary>
            /// Taken from the current reading of the latest earlier bill for the room, or 0 when
            /// there is none; the electric reading at 976 follows the same rule.
            /// </summary>
            public int PreviousWaterMeterReading { get; set; }
            /// <summary>
            /// Taken from the contract, or from tbl_PriceRate when the contract value is NULL, and
            /// 0 when both are missing; the other rates and fees follow the same rule.
            /// </summary>
            public decimal WaterRate { get; set; }
            public int PreviousElectricMeterReading { get; set; }
            public decimal ElectricityRate { get; set; }
            public decimal CommonAreaFees { get; set; }
            public decimal WasteDisposalFees { get; set; }
            public decimal ParkingFees { get; set; }
            public decimal OtherFees { get; set; }
        }
    }
}
