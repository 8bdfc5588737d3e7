/*
 * Builds read-only DataTables for the room, room-type, tenant, contract, billing and price-rate
 * screens and reports by running fixed SQL SELECT statements, most of them through
 * DbHelper.GetDataTable. Each query LEFT JOINs its lookup tables so rows with missing links still
 * appear, and ISNULL turns null text into N'-' while numeric and date columns pass nulls through.
 * The column aliases are Thai display headers, so a grid bound to a result shows ready-made
 * labels. The report methods reuse the overview queries where they match, and no state is shared
 * between calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace RentRoomVs2026_01
{
    public static class RoomRentalDataService
    {
        /// <summary>
        /// A null, blank or whitespace roomStatus, or the literal sentinel compared below, returns
        /// every room. Any other value becomes an exact-match filter on Room_Status.
        /// </summary>
        public static DataTable GetRoomOverview(string roomStatus = null)
        {
            // The {0} placeholder is filled by string.Format with either nothing or a WHERE
            // clause. The query contains no other braces, so formatting cannot fail on it.
            const string query = @"
                SELECT
                    r.Room_ID AS [รหัสห้อง],
                    r.Room_Number AS [หมายเลขห้อง],
                    ISNULL(rt.Room_TypeName, N'-') AS [ประเภทห้อง],
                    r.Room_Price AS [ค่าเช่า],
                    ISNULL(r.Room_Status, N'-') AS [สถานะ],
                    r.Room_Size AS [ขนาดห้อง],
                    r.Room_Floor AS [ชั้น],
                    ISNULL(r.Room_BuildingName, N'-') AS [อาคาร],
                    ISNULL(r.Room_Remark, N'-') AS [หมายเหตุ]
                FROM tbl_Room r
                LEFT JOIN tbl_RoomType rt ON rt.Room_TypeID = r.Room_TypeID
                {0}
                ORDER BY r.Room_Number";

            if (string.IsNullOrWhiteSpace(roomStatus) || roomStatus == "ทั้งหมด")
            {
                return DbHelper.GetDataTable(string.Format(query, string.Empty));
            }

            // The filtered case opens its own connection so that the status is sent as a SQL
            // parameter, and only the fixed WHERE text is formatted into the query.
            var dt = new DataTable();

            try
            {
                using (SqlConnection conn = DbHelper.GetConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(
                        string.Format(query, "WHERE r.Room_Status = @roomStatus"), conn))
                    {
                        cmd.Parameters.AddWithValue("@roomStatus", roomStatus);
                        using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                        {
                            adapter.Fill(dt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is rethrown as a plain Exception whose message puts a Thai notice
                // before the original message, with the original kept as InnerException. The
                // unfiltered path above does not go through this wrapper.
                throw new Exception("ไม่สามารถโหลดข้อมูลห้องพักได้: " + ex.Message, ex);
            }

            return dt;
        }

        /// <summary>
        /// Returns one row. On an empty table COUNT(*) gives 0, while both SUMs and AVG give NULL.
        /// Null prices count as 0 in the average, so prices 3000 and NULL average to 1500.00. A
        /// room with any other status falls into neither SUM, so the two status counts need not add
        /// up to the total.
        /// </summary>
        public static DataTable GetRoomSummary()
        {
            return DbHelper.GetDataTable(@"
                SELECT
                    COUNT(*) AS [จำนวนห้องทั้งหมด],
                    SUM(CASE WHEN Room_Status = N'ว่าง' THEN 1 ELSE 0 END) AS [ห้องว่าง],
                    SUM(CASE WHEN Room_Status = N'ไม่ว่าง' THEN 1 ELSE 0 END) AS [ห้องมีผู้เช่า],
                    AVG(CAST(ISNULL(Room_Price, 0) AS DECIMAL(10, 2))) AS [ค่าเช่าเฉลี่ย]
                FROM tbl_Room");
        }

        /// <summary>
        /// COUNT(r.Room_ID) counts only matched rooms, so a type with no rooms shows 0 rather than
        /// 1. Every selected non-aggregate column is listed in GROUP BY.
        /// </summary>
        public static DataTable GetRoomTypeOverview()
        {
            return DbHelper.GetDataTable(@"
                SELECT
                    rt.Room_TypeID AS [รหัสประเภท],
                    ISNULL(rt.Room_TypeName, N'-') AS [ชื่อประเภทห้อง],
                    ISNULL(rt.Room_Description, N'-') AS [รายละเอียด],
                    COUNT(r.Room_ID) AS [จำนวนห้อง],
                    rt.Date_Create AS [วันที่สร้าง],
                    rt.Date_Update AS [วันที่แก้ไข]
                FROM tbl_RoomType rt
                LEFT JOIN tbl_Room r ON r.Room_TypeID = rt.Room_TypeID
                GROUP BY rt.Room_TypeID, rt.Room_TypeName, rt.Room_Description, rt.Date_Create, rt.Date_Update
                ORDER BY rt.Room_TypeID");
        }

        /// <summary>
        /// A tenant with two contracts appears on two rows, one per contract. A tenant with no
        /// contract appears once, with N'-' for room and contract number.
        /// </summary>
        public static DataTable GetTenantOverview()
        {
            return DbHelper.GetDataTable(@"
                SELECT
                    t.Ten_ID AS [รหัสผู้เช่า],
                    ISNULL(t.Ten_Name, N'-') AS [ชื่อผู้เช่า],
                    ISNULL(t.Ten_Phone, N'-') AS [เบอร์โทร],
                    ISNULL(t.Ten_Email, N'-') AS [อีเมล],
                    ISNULL(t.Ten_Occupation, N'-') AS [อาชีพ],
                    ISNULL(r.Room_Number, N'-') AS [ห้องปัจจุบัน],
                    ISNULL(c.Contract_Number, N'-') AS [เลขที่สัญญา],
                    ISNULL(t.Ten_status, N'-') AS [สถานะผู้เช่า],
                    t.Date_Create AS [วันที่สร้าง]
                FROM tbl_Tenants t
                LEFT JOIN tbl_Contracts c ON c.Ten_ID = t.Ten_ID
                LEFT JOIN tbl_Room r ON r.Room_ID = c.Room_ID
                ORDER BY t.Ten_ID");
        }

        /// <summary>
        /// A contract with no matching room or tenant still appears, with N'-' placeholders.
        /// Amounts and dates stay NULL where they are unset.
        /// </summary>
        public static DataTable GetContractOverview()
        {
            return DbHelper.GetDataTable(@"
                SELECT
                    c.Contract_ID AS [รหัสสัญญา],
                    ISNULL(c.Contract_Number, N'-') AS [เลขที่สัญญา],
                    ISNULL(r.Room_Number, N'-') AS [ห้อง],
                    ISNULL(t.Ten_Name, N'-') AS [ชื่อผู้เช่า],
                    c.RentalAmount AS [ค่าเช่า/เดือน],
                    c.DepositeAmount AS [เงินประกัน],
                    c.Day_of_pay AS [วันครบกำหนด],
                    ISNULL(c.Contract_Status, N'-') AS [สถานะสัญญา],
                    c.Date_Contact AS [วันที่ทำสัญญา],
                    c.Date_Out AS [วันที่ย้ายออก]
                FROM tbl_Contracts c
                LEFT JOIN tbl_Room r ON r.Room_ID = c.Room_ID
                LEFT JOIN tbl_Tenants t ON t.Ten_ID = c.Ten_ID
                ORDER BY c.Contract_ID");
        }

        /// <summary>
        /// The CASE folds three raw PaymentStatus spellings into one display label, shows N'-' for
        /// a null or empty status, and otherwise passes the stored text through. Rows sort
        /// descending by YearMonth, then by room number within each period.
        /// </summary>
        public static DataTable GetBillingOverview()
        {
            return DbHelper.GetDataTable(@"
                SELECT
                    p.AID AS [เลขที่รายการ],
                    ISNULL(p.YearMonth, N'-') AS [งวดบิล],
                    ISNULL(r.Room_Number, N'-') AS [ห้อง],
                    ISNULL(t.Ten_Name, N'-') AS [ชื่อผู้เช่า],
                    p.RentalAmount AS [ค่าเช่า],
                    p.TotalWaterCost AS [ค่าน้ำ],
                    p.TotalElectricityCost AS [ค่าไฟ],
                    p.TotalAmount_net AS [ยอดสุทธิ],
                    CASE 
                        WHEN ISNULL(p.PaymentStatus, N'') IN (N'จำนแล้ว', N'ชำระแล้ว', N'Paid') THEN N'จ่ายแล้ว'
                        WHEN ISNULL(p.PaymentStatus, N'') = N'' THEN N'-'
                        ELSE p.PaymentStatus
                    END AS [สถานะชำระ],
                    p.PaymentDate AS [วันที่ชำระ]
                FROM tbl_Process p
                LEFT JOIN tbl_Room r ON r.Room_ID = p.Room_ID
                LEFT JOIN tbl_Tenants t ON t.Ten_ID = p.Ten_ID
                ORDER BY p.YearMonth DESC, r.Room_Number");
        }

        /// <summary>
        /// Returns every tbl_PriceRate row with no ORDER BY; no row is picked out as the current
        /// rate here.
        /// </summary>
        public static DataTable GetPriceRateOverview()
        {
            return DbHelper.GetDataTable(@"
                SELECT
                    WaterRate AS [ค่าน้ำต่อหน่วย],
                    ElectricityRate AS [ค่าไฟต่อหน่วย],
                    Common_area_fees AS [ค่าส่วนกลาง],
                    Waste_disposal_fees AS [ค่าขยะ],
                    Parking_fees AS [ค่าจอดรถ],
                    Other_fees AS [ค่าใช้จ่ายอื่น],
                    Date_Create AS [วันที่สร้าง],
                    Date_Update AS [วันที่แก้ไข]
                FROM tbl_PriceRate");
        }

        /// <summary>
        /// Uses the same one-row-per-contract join as GetTenantOverview, but sorts by tenant name
        /// instead of ID.
        /// </summary>
        public static DataTable GetTenantReport()
        {
            return DbHelper.GetDataTable(@"
                SELECT
                    ISNULL(t.Ten_ID, N'-') AS [รหัสผู้เช่า],
                    ISNULL(t.Ten_Name, N'-') AS [ชื่อผู้เช่า],
                    ISNULL(r.Room_Number, N'-') AS [ห้อง],
                    ISNULL(c.Contract_Number, N'-') AS [เลขที่สัญญา],
                    c.RentalAmount AS [ค่าเช่า/เดือน],
                    ISNULL(c.Contract_Status, N'-') AS [สถานะสัญญา],
                    ISNULL(t.Ten_Phone, N'-') AS [เบอร์โทร],
                    ISNULL(t.Ten_Email, N'-') AS [อีเมล]
                FROM tbl_Tenants t
                LEFT JOIN tbl_Contracts c ON c.Ten_ID = t.Ten_ID
                LEFT JOIN tbl_Room r ON r.Room_ID = c.Room_ID
                ORDER BY t.Ten_Name");
        }

        /// <summary>
        /// Calls the filtered path of GetRoomOverview with the same status literal that
        /// GetRoomSummary counts in its second column. The two stay consistent only while that
        /// literal matches in both places.
        /// </summary>
        public static DataTable GetVacantRoomReport()
        {
            return GetRoomOverview("ว่าง");
        }

        /// <summary>
        /// Returns exactly the result of GetContractOverview.
        /// </summary>
        public static DataTable GetContractReport()
        {
            return GetContractOverview();
        }

        /// <summary>
        /// The WHERE clause excludes the three paid spellings from GetBillingOverview's CASE, plus
        /// that CASE's own display label. A null or empty status therefore counts as outstanding
        /// and shows N'-'. A row with an unrecognised status stays listed and shows that status
        /// text unchanged.
        /// </summary>
        public static DataTable GetOutstandingPaymentReport()
        {
            return DbHelper.GetDataTable(@"
                SELECT
                    ISNULL(p.YearMonth, N'-') AS [งวดบิล],
                    ISNULL(r.Room_Number, N'-') AS [ห้อง],
                    ISNULL(t.Ten_Name, N'-') AS [ชื่อผู้เช่า],
                    p.TotalAmount_net AS [ยอดค้างชำระ],
                    CASE 
                        WHEN ISNULL(p.PaymentStatus, N'') IN (N'จำนแล้ว', N'ชำระแล้ว', N'Paid') THEN N'จ่ายแล้ว'
                        WHEN ISNULL(p.PaymentStatus, N'') = N'' THEN N'-'
                        ELSE p.PaymentStatus
                    END AS [สถานะ],
                    p.Process_Date AS [วันที่ออกบิล]
                FROM tbl_Process p
                LEFT JOIN tbl_Room r ON r.Room_ID = p.Room_ID
                LEFT JOIN tbl_Tenants t ON t.Ten_ID = p.Ten_ID
                WHERE ISNULL(p.PaymentStatus, N'') NOT IN (N'จำนแล้ว', N'ชำระแล้ว', N'จ่ายแล้ว', N'Paid')
                ORDER BY p.YearMonth DESC, r.Room_Number");
        }
    }
}
