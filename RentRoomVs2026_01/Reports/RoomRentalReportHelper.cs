/*
 * Builds printable documents for a room-rental database with FastReport and opens them in its
 * preview window: a single-bill invoice, a per-period summary of all rooms, an income summary
 * grouped by period, and a rental contract. It also draws a separate GDI+ PNG version of the
 * contract. Each public Show method runs a parameterized query through RunQuery and stops with a
 * warning box when no row comes back. Otherwise it places TextObjects by hand on one
 * ReportTitleBand, advancing a running y coordinate as it goes. Layout sizes are written in
 * millimetres and multiplied by mm, while page sizes and margins stay in millimetres. Str and Dec
 * turn absent columns and DBNull into "-" and 0, so the layout code never handles nulls itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using FastReport;
using FastReport.Data;
using FastReport.Utils;

namespace RentRoomVs2026_01.Reports
{
    /// <summary>
    /// Holds no state besides the mm factor: every method builds its own connection, table and
    /// report, so calls need no particular order.
    /// </summary>
    public static class RoomRentalReportHelper
    {
        /// <summary>
        /// Returns one row per distinct non-null YearMonth in tbl_Process, ordered descending by
        /// that column's own type. These are the same values that GetBillListByPeriod and
        /// ShowBillingSummaryReport filter on.
        /// </summary>
        public static DataTable GetYearMonthList()
        {
            return RunQuery(
                @"SELECT DISTINCT YearMonth FROM tbl_Process WHERE YearMonth IS NOT NULL ORDER BY YearMonth DESC");
        }

        /// <summary>
        /// Lists the bills of one period as AID plus a display label, sorted by room number. Room
        /// and tenant are LEFT JOINed, so a bill with no matching room or tenant still appears. A
        /// missing room gives an empty prefix and a missing tenant a dash: room 101 with no tenant
        /// gives "101 - -". The AID is the key GetBillingDetail and ShowBillingInvoice look up.
        /// </summary>
        public static DataTable GetBillListByPeriod(string yearMonth)
        {
            return RunQuery(
                @"
                SELECT p.AID,
                       ISNULL(r.Room_Number, N'') + N' - ' + ISNULL(t.Ten_Name, N'-') AS BillLabel
                FROM tbl_Process p
                LEFT JOIN tbl_Room r ON r.Room_ID = p.Room_ID
                LEFT JOIN tbl_Tenants t ON t.Ten_ID = p.Ten_ID
                WHERE p.YearMonth = @ym
                ORDER BY r.Room_Number",
                new SqlParameter("@ym", yearMonth));
        }
        // ตัวคูณแปลงหน่วย mm เป็นหน่วยของ FastReport
        private static float mm => Units.Millimeters;

        /// <summary>
        /// Runs one SELECT and returns its whole result as a DataTable. The connection comes from
        /// DbHelper.GetConnection and is disposed when the using block ends, so nothing stays open
        /// after return. An empty result gives a table with no rows, which every public caller
        /// checks for before building a report.
        /// </summary>
        private static DataTable RunQuery(string sql, params SqlParameter[] ps)
        {
            var dt = new DataTable();
            using (var conn = DbHelper.GetConnection())
            {
                conn.Open();
                using (var cmd = new SqlCommand(sql, conn))
                {
                    // With no arguments the params array is empty rather than null, so this test
                    // only matters when a caller passes null explicitly.
                    if (ps != null) cmd.Parameters.AddRange(ps);
                    new SqlDataAdapter(cmd).Fill(dt);
                }
            }
            return dt;
        }

        // ── ดึงรายละเอียดบิลที่เลือก ──
        private static DataTable GetBillingDetail(int aid)
        {
            // Fetches one bill by AID together with its room and tenant data. Every amount and
            // meter column is wrapped in ISNULL(...,0) and every room or tenant text in
            // ISNULL(...,'-'), so ShowBillingInvoice can convert them directly. YearMonth,
            // Process_Date, PaymentStatus, PaymentDate and Process_Remark stay nullable and go
            // through Str or explicit DBNull checks.
            return RunQuery(@"
                SELECT p.AID, p.YearMonth, p.Process_Date, p.PaymentStatus, p.PaymentDate, p.Process_Remark,
                    ISNULL(p.RentalAmount,0)                     AS RentalAmount,
                    ISNULL(p.PreviousWaterMeterReading,0)        AS PreviousWaterMeterReading,
                    ISNULL(p.CurrentWaterMeterReading,0)         AS CurrentWaterMeterReading,
                    ISNULL(p.WaterUsage,0)                       AS WaterUsage,
                    ISNULL(p.WaterRate,0)                        AS WaterRate,
                    ISNULL(p.TotalWaterCost,0)                   AS TotalWaterCost,
                    ISNULL(p.PreviousElectricMeterReading,0)     AS PreviousElectricMeterReading,
                    ISNULL(p.CurrentElectricMeterReading,0)      AS CurrentElectricMeterReading,
                    ISNULL(p.ElectricityUsage,0)                 AS ElectricityUsage,
                    ISNULL(p.ElectricityRate,0)                  AS ElectricityRate,
                    ISNULL(p.TotalElectricityCost,0)             AS TotalElectricityCost,
                    ISNULL(p.Common_area_fees,0)                 AS Common_area_fees,
                    ISNULL(p.Waste_disposal_fees,0)              AS Waste_disposal_fees,
                    ISNULL(p.Parking_fees,0)                     AS Parking_fees,
                    ISNULL(p.Other_fees,0)                       AS Other_fees,
                    ISNULL(p.TotalAmount,0)                      AS TotalAmount,
                    ISNULL(p.TotalAmount_tare,0)                 AS TotalAmount_tare,
                    ISNULL(p.TotalAmount_net,0)                  AS TotalAmount_net,
                    ISNULL(r.Room_Number,N'-')                    AS Room_Number,
                    ISNULL(r.Room_Floor,N'-')                     AS Room_Floor,
                    ISNULL(r.Room_BuildingName,N'-')              AS Room_BuildingName,
                    ISNULL(t.Ten_Name,N'-')                       AS Ten_Name,
                    ISNULL(t.Ten_Phone,N'-')                      AS Ten_Phone
                FROM tbl_Process p
                LEFT JOIN tbl_Room r ON r.Room_ID = p.Room_ID
                LEFT JOIN tbl_Tenants t ON t.Ten_ID = p.Ten_ID
                WHERE p.AID = @aid",
                new SqlParameter("@aid", aid));
        }

        // ── ดึงสรุปบิลทุกห้องในงวด ──
        private static DataTable GetBillingSummaryByPeriod(string yearMonth)
        {
            // Builds one row per bill in the period, numbered by ROW_NUMBER in the same room order
            // as the ORDER BY. OtherTotal folds the four fee columns into one, with each null
            // counted as 0: fees of 200, 50, null and 30 give 280. A bill with no room has a NULL
            // room number, which SQL Server sorts first in ascending order.
            return RunQuery(@"
                SELECT
                    ROW_NUMBER() OVER (ORDER BY r.Room_Number) AS RowNum,
                    ISNULL(r.Room_Number,'-')  AS Room_Number,
                    ISNULL(t.Ten_Name,'-')     AS Ten_Name,
                    ISNULL(p.RentalAmount,0)   AS RentalAmount,
                    ISNULL(p.TotalWaterCost,0) AS TotalWaterCost,
                    ISNULL(p.TotalElectricityCost,0) AS TotalElectricityCost,
                    ISNULL(p.Common_area_fees,0)+ISNULL(p.Waste_disposal_fees,0)
                        +ISNULL(p.Parking_fees,0)+ISNULL(p.Other_fees,0) AS OtherTotal,
                    ISNULL(p.TotalAmount_net,0)    AS TotalAmount_net,
                    ISNULL(p.PaymentStatus,'-')    AS PaymentStatus
                FROM tbl_Process p
                LEFT JOIN tbl_Room r ON r.Room_ID = p.Room_ID
                LEFT JOIN tbl_Tenants t ON t.Ten_ID = p.Ten_ID
                WHERE p.YearMonth = @ym
                ORDER BY r.Room_Number",
                new SqlParameter("@ym", yearMonth));
        }

        // ── ดึงสรุปรายรับรายจ่ายตามงวด ──
        private static DataTable GetIncomeExpenseSummary()
        {
            // Aggregates all bills into one row per non-null YearMonth, newest first; TotalBills
            // counts bills, not distinct rooms. The IS NULL test is needed because comparing NULL
            // with <> is unknown, which would drop bills with no status from UnpaidAmount. Each
            // bill falls into exactly one CASE branch, so PaidAmount plus UnpaidAmount equals
            // TotalNet. The outer ISNULL turns a SUM over only NULL values into 0.
            return RunQuery(@"
                SELECT
                    YearMonth,
                    COUNT(*) AS TotalBills,
                    ISNULL(SUM(RentalAmount),0) AS TotalRental,
                    ISNULL(SUM(TotalWaterCost),0) AS TotalWater,
                    ISNULL(SUM(TotalElectricityCost),0) AS TotalElectricity,
                    ISNULL(SUM(ISNULL(Common_area_fees,0)+ISNULL(Waste_disposal_fees,0)
                        +ISNULL(Parking_fees,0)+ISNULL(Other_fees,0)),0) AS TotalOtherFees,
                    ISNULL(SUM(TotalAmount_net),0) AS TotalNet,
                    ISNULL(SUM(CASE WHEN PaymentStatus=N'ชำระแล้ว'
                        THEN TotalAmount_net ELSE 0 END),0) AS PaidAmount,
                    ISNULL(SUM(CASE WHEN (PaymentStatus<>N'ชำระแล้ว' OR PaymentStatus IS NULL)
                        THEN TotalAmount_net ELSE 0 END),0) AS UnpaidAmount
                FROM tbl_Process
                WHERE YearMonth IS NOT NULL
                GROUP BY YearMonth
                ORDER BY YearMonth DESC");
        }

        // ═══════════════════════════════════════════
        //  ใบเสร็จ/ใบแจ้งหนี้ค่าใช้จ่ายรายเดือน (ตาราง Grid)
        // ═══════════════════════════════════════════
        public static void ShowBillingInvoice(int aid)
        {
            // Builds and previews an A4 portrait invoice for one bill. It has a title block, three
            // info rows and a four-column charge table, whose optional rows appear only for
            // non-zero charges. An optional discount follows, then the net total, the remark and
            // the signature lines. Every object sits on the report title band at an absolute
            // position tracked by y.
            var dt = GetBillingDetail(aid);
            // When the AID matches nothing, only a warning box is shown and no report is built.
            if (dt == null || dt.Rows.Count == 0)
            {
                MessageBox.Show("ไม่พบข้อมูลบิลที่เลือก", "แจ้งเตือน",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var row = dt.Rows[0];

            // ── หน้า A4 ──
            float pw = 180f * mm;   // width=180mm
            float lh = 7f * mm;   // line height=7mm

            var report = new Report();
            var page = new ReportPage();
            // Page sizes are in millimetres: 210 minus the two 15 mm margins leaves the 180 mm
            // that pw is built from.
            page.PaperWidth = 210f; page.PaperHeight = 297f;
            page.LeftMargin = 15f; page.RightMargin = 15f;
            page.TopMargin = 10f; page.BottomMargin = 10f;
            report.Pages.Add(page);

            var titleBand = new ReportTitleBand();
            // Only a report title band is used; its height is set from the final y at the end.
            page.ReportTitle = titleBand;

            float y = 0f;
            // Each line places its objects at the current y and then advances y by the space used.
            // When reordering lines, move their y increments with them.
            MakeText(titleBand, "ใบแจ้งหนี้ค่าใช้จ่าย", 0, y, pw, 12 * mm, 16f, FontStyle.Bold, HorzAlign.Center); y += 13 * mm;
            MakeText(titleBand, BusinessInfoService.GetBillHeaderTitle() + "   |   งวด : " + Str(row, "YearMonth"), 0, y, pw, lh, 10f, FontStyle.Regular, HorzAlign.Center); y += 10 * mm;

            InfoRow(titleBand, "ห้อง :", Str(row, "Room_Number"), "ชั้น :", Str(row, "Room_Floor"), "อาคาร :", Str(row, "Room_BuildingName"), pw, y, lh); y += lh;
            InfoRow(titleBand, "ผู้เช่า :", Str(row, "Ten_Name"), "เบอร์โทร :", Str(row, "Ten_Phone"), "สถานะ :", Str(row, "PaymentStatus"), pw, y, lh); y += lh;
            // Both dates are nullable in the query, so DBNull prints as "-". The dd/MM/yyyy
            // pattern formats with the current culture's calendar and date separator.
            var procDate = row["Process_Date"] != DBNull.Value ? Convert.ToDateTime(row["Process_Date"]).ToString("dd/MM/yyyy") : "-";
            var payDate = row["PaymentDate"] != DBNull.Value ? Convert.ToDateTime(row["PaymentDate"]).ToString("dd/MM/yyyy") : "-";
            // The empty third label and value leave that column holding a single space.
            InfoRow(titleBand, "วันที่บิล :", procDate, "วันที่ชำระ :", payDate, "", "", pw, y, lh); y += lh + 5 * mm;

            // Column widths are fractions of pw that sum to 1. With pw = 180 mm they are 75.6,
            // 39.6, 28.8 and 36 mm, and BuildX turns them into left edges at 0, 75.6, 115.2 and
            // 144 mm.
            float c1 = pw * 0.42f, c2 = pw * 0.22f, c3 = pw * 0.16f, c4 = pw * 0.20f;
            var xPos = BuildX(new[] { c1, c2, c3, c4 });

            // header
            string[] hdrs = { "รายการ", "จำนวนหน่วย", "ราคา/หน่วย", "จำนวนเงิน (บาท)" };
            for (int i = 0; i < hdrs.Length; i++)
            {
                // The width array is rebuilt from the same c1..c4 that xPos came from, which keeps
                // header cells aligned with the ChargeRow cells below.
                var hc = MakeText(titleBand, hdrs[i], xPos[i], y, new[] { c1, c2, c3, c4 }[i], lh, 9f, FontStyle.Bold, HorzAlign.Center);
                hc.Border.Lines = BorderLines.All;
                hc.Fill = new SolidFill(System.Drawing.Color.FromArgb(0x46, 0x82, 0xb4));
                hc.TextColor = System.Drawing.Color.White;
            }
            y += lh;

            // rows
            y = ChargeRow(titleBand, xPos, new[] { c1, c2, c3, c4 }, y, lh, "ค่าเช่าห้อง", "-", "-", Dec(row, "RentalAmount"));

            // WaterUsage is never DBNull because the query maps NULL to 0. Convert.ToInt32 rounds
            // a fractional value to the nearest even integer, so 12.5 becomes 12.
            int wu = Convert.ToInt32(row["WaterUsage"]);
            // The water row appears when there is either usage or a cost, so a charge with zero
            // usage still prints. The units cell shows the usage followed by the previous and
            // current readings joined by an arrow.
            if (wu > 0 || Dec(row, "TotalWaterCost") > 0)
                y = ChargeRow(titleBand, xPos, new[] { c1, c2, c3, c4 }, y, lh,
                    "ค่าน้ำ", wu + " หน่วย (" + Str(row, "PreviousWaterMeterReading") + "→" + Str(row, "CurrentWaterMeterReading") + ")",
                    Dec(row, "WaterRate").ToString("N2") + " บ./หน่วย", Dec(row, "TotalWaterCost"));

            // Electricity follows the same rule as water: the row prints when either usage or cost
            // is positive.
            int eu = Convert.ToInt32(row["ElectricityUsage"]);
            if (eu > 0 || Dec(row, "TotalElectricityCost") > 0)
                y = ChargeRow(titleBand, xPos, new[] { c1, c2, c3, c4 }, y, lh,
                    "ค่าไฟฟ้า", eu + " หน่วย (" + Str(row, "PreviousElectricMeterReading") + "→" + Str(row, "CurrentElectricMeterReading") + ")",
                    Dec(row, "ElectricityRate").ToString("N2") + " บ./หน่วย", Dec(row, "TotalElectricityCost"));

            // Each fixed fee gets a table row only when it is positive; a zero or negative fee
            // produces no row.
            decimal cam = Dec(row, "Common_area_fees"), wdf = Dec(row, "Waste_disposal_fees"),
                    pkf = Dec(row, "Parking_fees"), otf = Dec(row, "Other_fees");
            if (cam > 0) y = ChargeRow(titleBand, xPos, new[] { c1, c2, c3, c4 }, y, lh, "ค่าพื้นที่ส่วนกลาง", "-", "-", cam);
            if (wdf > 0) y = ChargeRow(titleBand, xPos, new[] { c1, c2, c3, c4 }, y, lh, "ค่าจัดเก็บขยะ", "-", "-", wdf);
            if (pkf > 0) y = ChargeRow(titleBand, xPos, new[] { c1, c2, c3, c4 }, y, lh, "ค่าจอดรถ", "-", "-", pkf);
            if (otf > 0) y = ChargeRow(titleBand, xPos, new[] { c1, c2, c3, c4 }, y, lh, "ค่าใช้จ่ายอื่นๆ", "-", "-", otf);

            // The discount and net amount come straight from the stored columns; no total is
            // recomputed from the rows printed above.
            decimal dis = Dec(row, "TotalAmount_tare"), net = Dec(row, "TotalAmount_net");
            y += 2 * mm;
            // The gross line and the discount row appear only for a positive discount; otherwise
            // the net line follows the charges directly. The label cell spans c1+c2+c3, so the
            // amount sits under the amount column at xPos[3].
            if (dis > 0)
            {
                var t1 = MakeText(titleBand, "รวม", xPos[0], y, c1 + c2 + c3, lh, 9f, FontStyle.Regular, HorzAlign.Right); t1.Border.Lines = BorderLines.All;
                var t2 = MakeText(titleBand, Dec(row, "TotalAmount").ToString("N2"), xPos[3], y, c4, lh, 9f, FontStyle.Regular, HorzAlign.Right); t2.Border.Lines = BorderLines.All; y += lh;
                // The discount is passed negated so ChargeRow prints it in parentheses: a discount
                // of 150 appears as (150.00).
                y = ChargeRow(titleBand, xPos, new[] { c1, c2, c3, c4 }, y, lh, "ส่วนลด", "-", "-", -dis);
            }
            var n1 = MakeText(titleBand, "ยอดรวมสุทธิ", xPos[0], y, c1 + c2 + c3, lh, 11f, FontStyle.Bold, HorzAlign.Right);
            n1.Border.Lines = BorderLines.All; n1.Fill = new SolidFill(System.Drawing.Color.FromArgb(0xdc, 0xf0, 0xff));
            var n2 = MakeText(titleBand, net.ToString("N2"), xPos[3], y, c4, lh, 11f, FontStyle.Bold, HorzAlign.Right);
            n2.Border.Lines = BorderLines.All; n2.Fill = new SolidFill(System.Drawing.Color.FromArgb(0xdc, 0xf0, 0xff));
            y += lh + 6 * mm;

            string remark = Str(row, "Process_Remark");
            // Str returns "-" for a null remark, so a blank remark, a null remark and a remark
            // that is literally "-" all suppress the remark line.
            if (!string.IsNullOrWhiteSpace(remark) && remark != "-")
            {
                MakeText(titleBand, "หมายเหตุ : " + remark, 0, y, pw, lh, 9f, FontStyle.Regular, HorzAlign.Left);
                y += lh;
            }

            y += 8 * mm;
            MakeText(titleBand, "ลงชื่อผู้รับเงิน  ...............................          ผู้เช่า  ...............................",
                0, y, pw, lh, 9f, FontStyle.Regular, HorzAlign.Center); y += lh + 2 * mm;
            MakeText(titleBand, "(พิมพ์วันที่ " + DateTime.Now.ToString("dd/MM/yyyy HH:mm") + ")",
                0, y, pw, lh, 8f, FontStyle.Regular, HorzAlign.Center); y += lh;

            // The band height is set to the final y so the band covers every object placed on it.
            // report.Show then opens FastReport's preview.
            titleBand.Height = y;
            report.Show();
        }

        // ═══════════════════════════════════════════
        //  รายงานงวด / รายรับ-รายจ่าย (ตาราง Grid)
        // ═══════════════════════════════════════════
        public static void ShowBillingSummaryReport(string yearMonth)
        {
            // Prints every bill of one period as a nine-column grid with a totals row on an A4
            // landscape page. Rows arrive in room order, with the SQL row number in the first
            // column.
            var dt = GetBillingSummaryByPeriod(yearMonth);
            // An empty period only shows a warning naming it.
            if (dt == null || dt.Rows.Count == 0)
            {
                MessageBox.Show("ไม่พบข้อมูลบิลในงวด " + yearMonth, "แจ้งเตือน",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var report = new Report();
            // A4 Landscape = 297×210 mm. Setting Landscape swaps the paper's width and height, so
            // it is set before the wide size.
            var page = new ReportPage();
            page.Landscape = true;
            page.PaperWidth = 297f; page.PaperHeight = 210f;
            page.LeftMargin = 10f; page.RightMargin = 10f;
            page.TopMargin = 10f; page.BottomMargin = 10f;
            report.Pages.Add(page);

            // Computes the usable width from the page sizes in millimetres and converts it to
            // report units: 297 − 10 − 10 = 277 mm.
            float pw = (page.PaperWidth - page.LeftMargin - page.RightMargin) * mm;
            float lh = 7f * mm;

            var titleBand = new ReportTitleBand();
            page.ReportTitle = titleBand;

            float y = 0f;
            MakeText(titleBand, "รายงานสรุปบิลค่าใช้จ่ายทุกห้อง", 0, y, pw, 12 * mm, 16f, FontStyle.Bold, HorzAlign.Center); y += 13 * mm;
            MakeText(titleBand, BusinessInfoService.GetBillHeaderTitle() + "   |   งวด : " + yearMonth +
                "     พิมพ์วันที่ : " + DateTime.Now.ToString("dd/MM/yyyy HH:mm"),
                0, y, pw, lh, 10f, FontStyle.Regular, HorzAlign.Center); y += lh + 3 * mm;

            // Nine column weights that sum to 1.00 (0.04 + 0.09 + 0.16 + 4 × 0.11 + 0.14 + 0.13).
            // Their order must match labels, align, cols and isDec, because all five arrays are
            // indexed by the same position.
            float[] wg = { pw * 0.04f, pw * 0.09f, pw * 0.16f, pw * 0.11f, pw * 0.11f, pw * 0.11f, pw * 0.11f, pw * 0.14f, pw * 0.13f };
            var x = BuildX(wg);
            string[] labels = { "#", "ห้อง", "ผู้เช่า", "ค่าเช่า", "ค่าน้ำ", "ค่าไฟ", "ค่าอื่นๆ", "รวมสุทธิ", "สถานะ" };
            var align = new[] { HorzAlign.Center, HorzAlign.Center, HorzAlign.Left, HorzAlign.Right, HorzAlign.Right, HorzAlign.Right, HorzAlign.Right, HorzAlign.Right, HorzAlign.Center };

            for (int i = 0; i < labels.Length; i++)
            {
                var hc = MakeText(titleBand, labels[i], x[i], y, wg[i], lh, 9f, FontStyle.Bold, HorzAlign.Center);
                hc.Border.Lines = BorderLines.All;
                hc.Fill = new SolidFill(System.Drawing.Color.FromArgb(0x46, 0x82, 0xb4));
                hc.TextColor = System.Drawing.Color.White;
            }
            y += lh;

            // Running totals for the five money columns, built from the same rows as they are
            // printed. RowNum, room, tenant and status are not totalled.
            decimal sumR = 0, sumW = 0, sumE = 0, sumO = 0, sumN = 0;
            string[] cols = { "RowNum", "Room_Number", "Ten_Name", "RentalAmount", "TotalWaterCost", "TotalElectricityCost", "OtherTotal", "TotalAmount_net", "PaymentStatus" };
            // Marks which entries of cols hold money. Those are formatted as N2 with DBNull as
            // 0.00; the rest print as text with DBNull as "-".
            bool[] isDec = { false, false, false, true, true, true, true, true, false };

            foreach (DataRow r in dt.Rows)
            {
                var cells = new string[cols.Length];
                for (int j = 0; j < cols.Length; j++)
                {
                    cells[j] = isDec[j]
                        ? ((r[cols[j]] != DBNull.Value ? Convert.ToDecimal(r[cols[j]]) : 0).ToString("N2"))
                        : (r[cols[j]] != DBNull.Value ? r[cols[j]].ToString() : "-");
                }
                // The totals add the raw decimal values, not the N2 strings shown in the cells.
                sumR += r["RentalAmount"] != DBNull.Value ? Convert.ToDecimal(r["RentalAmount"]) : 0;
                sumW += r["TotalWaterCost"] != DBNull.Value ? Convert.ToDecimal(r["TotalWaterCost"]) : 0;
                sumE += r["TotalElectricityCost"] != DBNull.Value ? Convert.ToDecimal(r["TotalElectricityCost"]) : 0;
                sumO += r["OtherTotal"] != DBNull.Value ? Convert.ToDecimal(r["OtherTotal"]) : 0;
                sumN += r["TotalAmount_net"] != DBNull.Value ? Convert.ToDecimal(r["TotalAmount_net"]) : 0;

                for (int j = 0; j < cells.Length; j++)
                {
                    var tc = MakeText(titleBand, cells[j], x[j], y, wg[j], lh, 9f, FontStyle.Regular, align[j]);
                    // Data cells draw only left, right and bottom borders; their top edge comes
                    // from the bordered header or the row above.
                    tc.Border.Lines = BorderLines.Left | BorderLines.Right | BorderLines.Bottom;
                }
                y += lh;
            }

            // The totals label spans columns 0 to 2, so the sums start at column 3: sums[j] goes
            // to column j + 3, which puts sumN (j = 4) in column 7, the net column.
            var tr = MakeText(titleBand, "รวมทั้งหมด", x[0], y, wg[0] + wg[1] + wg[2], lh, 10f, FontStyle.Bold, HorzAlign.Right);
            tr.Border.Lines = BorderLines.All; tr.Fill = new SolidFill(System.Drawing.Color.FromArgb(0xdc, 0xf0, 0xff));
            var sums = new[] { sumR, sumW, sumE, sumO, sumN };
            for (int j = 0; j < sums.Length; j++)
            {
                int col = j + 3;
                var sc = MakeText(titleBand, sums[j].ToString("N2"), x[col], y, wg[col], lh, 10f, FontStyle.Bold, HorzAlign.Right);
                sc.Border.Lines = BorderLines.All; sc.Fill = new SolidFill(System.Drawing.Color.FromArgb(0xdc, 0xf0, 0xff));
            }
            // The status column has no total, but it gets an empty bordered, shaded cell so the
            // totals row spans the whole grid.
            var blank = MakeText(titleBand, "", x[8], y, wg[8], lh, 9f, FontStyle.Regular, HorzAlign.Center);
            blank.Border.Lines = BorderLines.All; blank.Fill = new SolidFill(System.Drawing.Color.FromArgb(0xdc, 0xf0, 0xff));
            y += lh;

            titleBand.Height = y;
            report.Show();
        }

        /// <summary>
        /// Prints one row per billing period with bill counts, per-category sums and the
        /// paid/unpaid split, then a grand total row, on A4 landscape. It takes no filter, so every
        /// period in tbl_Process is included.
        /// </summary>
        public static void ShowIncomeExpenseReport()
        {
            var dt = GetIncomeExpenseSummary();
            // Shows a warning when no bill in tbl_Process has a YearMonth.
            if (dt == null || dt.Rows.Count == 0)
            {
                MessageBox.Show("ไม่พบข้อมูลรายรับรายจ่ายในระบบ", "แจ้งเตือน",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var report = new Report();
            var page = new ReportPage();
            page.Landscape = true;
            page.PaperWidth = 297f; page.PaperHeight = 210f;
            page.LeftMargin = 10f; page.RightMargin = 10f;
            page.TopMargin = 10f; page.BottomMargin = 10f;
            report.Pages.Add(page);

            float pw = (page.PaperWidth - page.LeftMargin - page.RightMargin) * mm;
            float lh = 7f * mm;

            var titleBand = new ReportTitleBand();
            page.ReportTitle = titleBand;

            float y = 0f;
            MakeText(titleBand, "รายงานสรุปรายรับรายจ่ายตามงวดบิล", 0, y, pw, 12 * mm, 16f, FontStyle.Bold, HorzAlign.Center); y += 13 * mm;
            MakeText(titleBand, "พิมพ์วันที่ : " + DateTime.Now.ToString("dd/MM/yyyy HH:mm"),
                0, y, pw, lh, 10f, FontStyle.Regular, HorzAlign.Center); y += lh + 3 * mm;

            // Nine weights that sum to 1.00 (0.10 + 0.07 + 0.12 + 3 × 0.11 + 0.12 + 0.13 + 0.13),
            // indexed in step with labels, align, cols and isDec.
            float[] wg = { pw * .10f, pw * .07f, pw * .12f, pw * .11f, pw * .11f, pw * .11f, pw * .12f, pw * .13f, pw * .13f };
            var x = BuildX(wg);
            string[] labels = { "งวด", "บิล (ห้อง)", "ค่าเช่า", "ค่าน้ำ", "ค่าไฟ", "ค่าอื่นๆ", "รวมสุทธิ", "ชำระแล้ว", "ค้างชำระ" };
            var align = new[] { HorzAlign.Center, HorzAlign.Center, HorzAlign.Right, HorzAlign.Right, HorzAlign.Right, HorzAlign.Right, HorzAlign.Right, HorzAlign.Right, HorzAlign.Right };

            for (int i = 0; i < labels.Length; i++)
            {
                var hc = MakeText(titleBand, labels[i], x[i], y, wg[i], lh, 9f, FontStyle.Bold, HorzAlign.Center);
                hc.Border.Lines = BorderLines.All;
                hc.Fill = new SolidFill(System.Drawing.Color.FromArgb(0x46, 0x82, 0xb4));
                hc.TextColor = System.Drawing.Color.White;
            }
            y += lh;

            var cols = new[] { "YearMonth", "TotalBills", "TotalRental", "TotalWater", "TotalElectricity", "TotalOtherFees", "TotalNet", "PaidAmount", "UnpaidAmount" };
            // TotalBills is a COUNT, so it prints as plain text without N2 and is left out of the
            // sums.
            var isDec = new[] { false, false, true, true, true, true, true, true, true };
            // Seven running totals, one for each money column from TotalRental to UnpaidAmount.
            decimal tR = 0, tW = 0, tE = 0, tO = 0, tN = 0, tP = 0, tU = 0;

            foreach (DataRow r in dt.Rows)
            {
                string[] cells = new string[cols.Length];
                for (int j = 0; j < cols.Length; j++)
                    cells[j] = isDec[j]
                        ? ((r[cols[j]] != DBNull.Value ? Convert.ToDecimal(r[cols[j]]) : 0).ToString("N2"))
                        : (r[cols[j]] != DBNull.Value ? r[cols[j]].ToString() : "-");

                tR += r["TotalRental"] != DBNull.Value ? Convert.ToDecimal(r["TotalRental"]) : 0;
                tW += r["TotalWater"] != DBNull.Value ? Convert.ToDecimal(r["TotalWater"]) : 0;
                tE += r["TotalElectricity"] != DBNull.Value ? Convert.ToDecimal(r["TotalElectricity"]) : 0;
                tO += r["TotalOtherFees"] != DBNull.Value ? Convert.ToDecimal(r["TotalOtherFees"]) : 0;
                tN += r["TotalNet"] != DBNull.Value ? Convert.ToDecimal(r["TotalNet"]) : 0;
                tP += r["PaidAmount"] != DBNull.Value ? Convert.ToDecimal(r["PaidAmount"]) : 0;
                tU += r["UnpaidAmount"] != DBNull.Value ? Convert.ToDecimal(r["UnpaidAmount"]) : 0;

                for (int j = 0; j < cells.Length; j++)
                {
                    var tc = MakeText(titleBand, cells[j], x[j], y, wg[j], lh, 9f, FontStyle.Regular, align[j]);
                    tc.Border.Lines = BorderLines.Left | BorderLines.Right | BorderLines.Bottom;
                }
                y += lh;
            }

            // Here the label spans only columns 0 and 1, so sums[j] goes to column j + 2. The
            // seven sums fill columns 2 to 8, leaving no blank cell.
            var tr = MakeText(titleBand, "รวม", x[0], y, wg[0] + wg[1], lh, 10f, FontStyle.Bold, HorzAlign.Right);
            tr.Border.Lines = BorderLines.All; tr.Fill = new SolidFill(System.Drawing.Color.FromArgb(0xdc, 0xf0, 0xff));
            var sums = new[] { tR, tW, tE, tO, tN, tP, tU };
            for (int j = 0; j < sums.Length; j++)
            {
                int col = j + 2;
                var sc = MakeText(titleBand, sums[j].ToString("N2"), x[col], y, wg[col], lh, 10f, FontStyle.Bold, HorzAlign.Right);
                sc.Border.Lines = BorderLines.All; sc.Fill = new SolidFill(System.Drawing.Color.FromArgb(0xdc, 0xf0, 0xff));
            }
            y += lh;

            titleBand.Height = y;
            report.Show();
        }

        // ─────────────────────────────────────────────
        //  ใบสัญญาเช่าห้องพัก (Rental Contract)
        // ─────────────────────────────────────────────
        public static void ShowRentalContract(int aid)
        {
            // Loads one contract by its AID and previews it with FastReport; a missing contract
            // only shows a warning.
            var dt = GetContractDetail(aid);
            if (dt == null || dt.Rows.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("ไม่พบข้อมูลสัญญาที่เลือก", "สัญญาเช่า",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }
            // Only the first row is used, because the query filters on a single AID.
            var report = BuildRentalContractReport(dt.Rows[0]);
            report.Show();
        }

        // คืน PNG bytes ของสัญญา
        public static byte[] GenerateRentalContractImage(int aid)
        {
            // Uses the same lookup as ShowRentalContract but returns null instead of showing a
            // message when nothing matches, so callers must check for null. The image is drawn by
            // RenderContractDocumentToPng rather than from the FastReport layout, so a change to
            // one contract layout does not reach the other.
            var dt = GetContractDetail(aid);
            if (dt == null || dt.Rows.Count == 0) return null;
            var r = dt.Rows[0];
            return RenderContractDocumentToPng(r);
        }
        private static DataTable GetContractDetail(int aid)
        {
            // Fetches one contract with its room and tenant details. Text columns default to '-'
            // and amounts to 0. Date_Contact, Date_Out and the ID columns stay nullable, which is
            // why the date is checked for DBNull before formatting. Day_of_pay defaults to 0, so a
            // contract without one prints "0".
            return RunQuery(@"
                SELECT
                    c.AID,
                    c.Contract_ID,
                    ISNULL(c.Contract_Number, N'-') AS Contract_Number,
                    c.Room_ID,
                    ISNULL(r.Room_Number, N'-') AS Room_Number,
                    ISNULL(r.Room_Floor, N'-') AS Room_Floor,
                    ISNULL(r.Room_BuildingName, N'-') AS Room_BuildingName,
                    c.Ten_ID,
                    ISNULL(t.Ten_Name, N'-') AS Ten_Name,
                    ISNULL(t.Ten_Phone, N'-') AS Ten_Phone,
                    ISNULL(t.Ten_IDCardNumber, N'-') AS Ten_IDCardNumber,
                    ISNULL(t.Ten_Address, N'-') AS Ten_Address,
                    ISNULL(t.Ten_Occupation, N'-') AS Ten_Occupation,
                    c.Date_Contact,
                    ISNULL(c.DepositeAmount, 0) AS DepositeAmount,
                    ISNULL(c.RentalAmount, 0) AS RentalAmount,
                    ISNULL(c.WaterRate, 0) AS WaterRate,
                    ISNULL(c.ElectricityRate, 0) AS ElectricityRate,
                    ISNULL(c.Common_area_fees, 0) AS Common_area_fees,
                    ISNULL(c.Waste_disposal_fees, 0) AS Waste_disposal_fees,
                    ISNULL(c.Parking_fees, 0) AS Parking_fees,
                    ISNULL(c.Other_fees, 0) AS Other_fees,
                    ISNULL(c.Day_of_pay, 0) AS Day_of_pay,
                    ISNULL(c.Contract_Status, N'-') AS Contract_Status,
                    c.Date_Out,
                    ISNULL(c.Contract_Remark, N'-') AS Contract_Remark
                FROM tbl_Contracts c
                LEFT JOIN tbl_Room r ON r.Room_ID = c.Room_ID
                LEFT JOIN tbl_Tenants t ON t.Ten_ID = c.Ten_ID
                WHERE c.AID = @aid",
                new SqlParameter("@aid", aid));
        }

        private static Report BuildRentalContractReport(DataRow r)
        {
            // Uses the same 180 mm width and 7 mm line height as the invoice on an A4 portrait
            // page. The returned report is not prepared; the caller shows it.
            float pw = 180 * mm;
            float lh = 7 * mm;

            var report = new Report();
            var page = new ReportPage();
            page.PaperWidth = 210f; page.PaperHeight = 297f;
            page.LeftMargin = 15f; page.RightMargin = 15f;
            page.TopMargin = 10f; page.BottomMargin = 10f;
            report.Pages.Add(page);

            var titleBand = new ReportTitleBand();
            page.ReportTitle = titleBand;

            float y = 0;
            MakeText(titleBand, "สัญญาเช่าห้องพัก", 0, y, pw, 12 * mm, 16f, FontStyle.Bold, HorzAlign.Center); y += 13 * mm;
            MakeText(titleBand, BusinessInfoService.GetBillHeaderTitle(), 0, y, pw, lh, 10f, FontStyle.Regular, HorzAlign.Center); y += lh;
            MakeText(titleBand, "เลขที่สัญญา : " + Str(r, "Contract_Number"), 0, y, pw, lh, 10f, FontStyle.Regular, HorzAlign.Center); y += lh + 2 * mm;

            var dateStr = r["Date_Contact"] != DBNull.Value
                ? Convert.ToDateTime(r["Date_Contact"]).ToString("dd/MM/yyyy") : "-";
            InfoRow(titleBand, "วันที่ทำสัญญา :", dateStr, "ห้อง :", Str(r, "Room_Number"), "อาคาร :", Str(r, "Room_BuildingName"), pw, y, lh); y += lh;
            InfoRow(titleBand, "ผู้เช่า :", Str(r, "Ten_Name"), "เบอร์โทร :", Str(r, "Ten_Phone"), "เลขบัตร :", Str(r, "Ten_IDCardNumber"), pw, y, lh); y += lh;
            // The address gets a row of its own with two blank columns, but its cell is still only
            // pw/3 wide.
            InfoRow(titleBand, "ที่อยู่ :", Str(r, "Ten_Address"), "", "", "", "", pw, y, lh); y += lh + 3 * mm;

            // Money values are formatted as N2 with a text suffix. Day_of_pay goes through Str, so
            // its stored value prints as it is.
            InfoRow(titleBand, "ค่าเช่า/เดือน :", Dec(r, "RentalAmount").ToString("N2") + " บาท", "เงินประกัน :", Dec(r, "DepositeAmount").ToString("N2") + " บาท", "วันครบกำหนดชำระ :", Str(r, "Day_of_pay"), pw, y, lh); y += lh;
            InfoRow(titleBand, "ค่าน้ำ/หน่วย :", Dec(r, "WaterRate").ToString("N2"), "ค่าไฟ/หน่วย :", Dec(r, "ElectricityRate").ToString("N2"), "สถานะ :", Str(r, "Contract_Status"), pw, y, lh); y += lh + 3 * mm;

            string[] terms = {
                "1. ผู้เช่าตกลงเช่าห้องตามรายละเอียดข้างต้น และชำระค่าเช่าภายในวันที่กำหนดของทุกเดือน",
                "2. ผู้เช่าต้องดูแลรักษาทรัพย์สินในห้องพักให้อยู่ในสภาพเรียบร้อย",
                "3. ผู้เช่าต้องชำระค่าน้ำ ค่าไฟ และค่าใช้จ่ายอื่นตามอัตราที่ระบุในสัญญา",
                "4. หากผู้เช่าต้องการย้ายออก ต้องแจ้งล่วงหน้าตามเงื่อนไขที่ตกลง",
                "5. ผู้เช่าต้องปฏิบัติตามกฎระเบียบของที่พักและไม่ก่อความเดือดร้อนแก่ผู้อื่น"
            };
            foreach (string term in terms)
            {
                // Each term box is 1.4 lines tall with CanGrow set, and y advances a fixed 1.5
                // lines per term.
                var tx = MakeText(titleBand, term, 0, y, pw, lh * 1.4f, 9f, FontStyle.Regular, HorzAlign.Left);
                tx.CanGrow = true; y += lh * 1.5f;
            }

            string remark = Str(r, "Contract_Remark");
            if (!string.IsNullOrWhiteSpace(remark) && remark != "-")
            {
                y += 2 * mm;
                MakeText(titleBand, "หมายเหตุ : " + remark, 0, y, pw, lh * 1.5f, 9f, FontStyle.Regular, HorzAlign.Left); y += lh * 1.5f;
            }

            // A 10 mm gap separates the terms or remark from the signature lines.
            y += 10 * mm;
            MakeText(titleBand,
                "ลงชื่อผู้ให้เช่า  ...............................          ลงชื่อผู้เช่า  ...............................",
                0, y, pw, lh, 9f, FontStyle.Regular, HorzAlign.Center); y += lh + 2 * mm;
            MakeText(titleBand, "(พิมพ์วันที่ " + DateTime.Now.ToString("dd/MM/yyyy HH:mm") + ")", 0, y, pw, lh, 8f, FontStyle.Regular, HorzAlign.Center); y += lh;

            titleBand.Height = y;
            return report;
        }

        /// <summary>
        /// Draws the contract directly with GDI+ on a 794×1123 pixel bitmap and returns it as PNG
        /// bytes. Positions are in pixels: a 48 px margin on each side leaves 698 px of text width,
        /// and top advances 24 px per line. It shows the same contract fields and terms as
        /// BuildRentalContractReport, but without the business header or contract status.
        /// </summary>
        private static byte[] RenderContractDocumentToPng(DataRow r)
        {
            using (var bmp = new System.Drawing.Bitmap(794, 1123)) // A4 at 96 DPI
            using (var g = System.Drawing.Graphics.FromImage(bmp))
            using (var ms = new System.IO.MemoryStream())
            {
                // A new Bitmap starts transparent, so Clear paints the white page; without it the
                // PNG background would be transparent.
                g.Clear(System.Drawing.Color.White);
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                // The fonts and the format are disposed when this inner using ends, which is after
                // all drawing and before Save.
                using (var titleFont = new System.Drawing.Font("Tahoma", 18f, System.Drawing.FontStyle.Bold))
                using (var headerFont = new System.Drawing.Font("Tahoma", 11f, System.Drawing.FontStyle.Regular))
                using (var smallFont = new System.Drawing.Font("Tahoma", 9f, System.Drawing.FontStyle.Regular))
                using (var format = new System.Drawing.StringFormat { Alignment = System.Drawing.StringAlignment.Near, LineAlignment = System.Drawing.StringAlignment.Near })
                {
                    float left = 48f;
                    float top = 40f;
                    float lineHeight = 24f;

                    // Calls that pass a RectangleF wrap text inside the 698 px width; calls that
                    // pass only a point draw a single unwrapped line.
                    g.DrawString("สัญญาเช่าห้องพัก", titleFont, System.Drawing.Brushes.Black, new System.Drawing.RectangleF(left, top, 794f - (left * 2f), 40f), format);
                    top += 48f;
                    g.DrawString("เลขที่สัญญา : " + Str(r, "Contract_Number"), headerFont, System.Drawing.Brushes.Black, left, top);
                    top += lineHeight;
                    var dateStr = r["Date_Contact"] != DBNull.Value ? Convert.ToDateTime(r["Date_Contact"]).ToString("dd/MM/yyyy") : "-";
                    g.DrawString("วันที่ทำสัญญา : " + dateStr, headerFont, System.Drawing.Brushes.Black, left, top);
                    top += lineHeight;
                    g.DrawString("ห้อง : " + Str(r, "Room_Number") + "   อาคาร : " + Str(r, "Room_BuildingName"), headerFont, System.Drawing.Brushes.Black, left, top);
                    top += lineHeight;
                    g.DrawString("ผู้เช่า : " + Str(r, "Ten_Name") + "   เบอร์ : " + Str(r, "Ten_Phone"), headerFont, System.Drawing.Brushes.Black, left, top);
                    top += lineHeight;
                    g.DrawString("เลขบัตรประชาชน : " + Str(r, "Ten_IDCardNumber"), headerFont, System.Drawing.Brushes.Black, left, top);
                    top += lineHeight;
                    // The address rectangle allows two lines, and top advances by two lines to
                    // match.
                    g.DrawString("ที่อยู่ : " + Str(r, "Ten_Address"), headerFont, System.Drawing.Brushes.Black, new System.Drawing.RectangleF(left, top, 794f - (left * 2f), lineHeight * 2), format);
                    top += lineHeight * 2;
                    g.DrawString("ค่าเช่า/เดือน : " + Dec(r, "RentalAmount").ToString("N2") + " บาท   เงินประกัน : " + Dec(r, "DepositeAmount").ToString("N2") + " บาท", headerFont, System.Drawing.Brushes.Black, left, top);
                    top += lineHeight;
                    g.DrawString("ค่าน้ำ/หน่วย : " + Dec(r, "WaterRate").ToString("N2") + "   ค่าไฟ/หน่วย : " + Dec(r, "ElectricityRate").ToString("N2") + "   วันครบกำหนดชำระ : " + Str(r, "Day_of_pay"), headerFont, System.Drawing.Brushes.Black, left, top);
                    top += lineHeight + 8f;

                    string[] terms = {
                        "1. ผู้เช่าตกลงเช่าห้องตามรายละเอียดข้างต้น และชำระค่าเช่าภายในวันที่กำหนดของทุกเดือน",
                        "2. ผู้เช่าต้องดูแลรักษาทรัพย์สินในห้องพักให้อยู่ในสภาพเรียบร้อย",
                        "3. ผู้เช่าต้องชำระค่าน้ำ ค่าไฟ และค่าใช้จ่ายอื่นตามอัตราที่ระบุในสัญญา",
                        "4. หากผู้เช่าต้องการย้ายออก ต้องแจ้งล่วงหน้าตามเงื่อนไขที่ตกลง",
                        "5. ผู้เช่าต้องปฏิบัติตามกฎระเบียบของที่พักและไม่ก่อความเดือดร้อนแก่ผู้อื่น"
                    };

                    foreach (var term in terms)
                    {
                        // Each term is drawn in a rectangle 1.5 lines tall, while top advances 1.4
                        // lines per term.
                        g.DrawString(term, headerFont, System.Drawing.Brushes.Black, new System.Drawing.RectangleF(left, top, 794f - (left * 2f), lineHeight * 1.5f), format);
                        top += lineHeight * 1.4f;
                    }

                    var remark = Str(r, "Contract_Remark");
                    if (!string.IsNullOrWhiteSpace(remark) && remark != "-")
                    {
                        top += 8f;
                        g.DrawString("หมายเหตุ : " + remark, headerFont, System.Drawing.Brushes.Black, new System.Drawing.RectangleF(left, top, 794f - (left * 2f), lineHeight * 2), format);
                        top += lineHeight * 1.5f;
                    }

                    top += 40f;
                    g.DrawString("ลงชื่อผู้ให้เช่า  ...............................          ลงชื่อผู้เช่า  ...............................", headerFont, System.Drawing.Brushes.Black, new System.Drawing.RectangleF(left, top, 794f - (left * 2f), lineHeight), format);
                    top += lineHeight;
                    g.DrawString("พิมพ์วันที่ " + DateTime.Now.ToString("dd/MM/yyyy HH:mm"), smallFont, System.Drawing.Brushes.Gray, left, top);
                }

                // The bitmap is saved only after all drawing is done. ToArray copies the stream's
                // contents into the returned array before the stream is disposed.
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return ms.ToArray();
            }
        }

        // ═══════════════════════════════
        //  Helper methods
        // ═══════════════════════════════
        private static float[] BuildX(float[] widths)
        {
            // Turns column widths into left edges by a running sum: widths {10, 20, 30} give {0,
            // 10, 30}. The right edge of the table is the last edge plus the last width.
            var x = new float[widths.Length];
            float cur = 0;
            for (int i = 0; i < widths.Length; i++) { x[i] = cur; cur += widths[i]; }
            return x;
        }

        private static TextObject MakeText(Base parent, string text, float x, float y, float w, float h,
            float fontSize, FontStyle style, HorzAlign align)
        {
            // Creates a text object and attaches it to parent by setting Parent. Bounds are in
            // report units, so callers pass values already multiplied by mm. Each object gets its
            // own Tahoma font at the given size and is centred vertically.
            var tb = new TextObject();
            tb.Parent = parent;
            tb.Bounds = new System.Drawing.RectangleF(x, y, w, h);
            tb.Text = text;
            tb.Font = new System.Drawing.Font("Tahoma", fontSize, style);
            tb.HorzAlign = align;
            tb.VertAlign = VertAlign.Center;
            return tb;
        }

        // ── InfoRow: แสดง 3 คอลัมน์ ใน 1 บรรทัด ──
        private static void InfoRow(Base b, string l1, string v1, string l2, string v2, string l3, string v3,
            float pw, float y, float lh)
        {
            // Splits the row into three equal cells of pw/3, each showing its label and value
            // joined by a space. With pw = 180 mm the cells start at 0, 60 and 120 mm.
            float c = pw / 3f;
            MakeText(b, l1 + " " + v1, 0, y, c, lh, 9f, FontStyle.Regular, HorzAlign.Left);
            MakeText(b, l2 + " " + v2, c, y, c, lh, 9f, FontStyle.Regular, HorzAlign.Left);
            MakeText(b, l3 + " " + v3, c * 2, y, c, lh, 9f, FontStyle.Regular, HorzAlign.Left);
        }

        // ── ChargeRow: แถวในตาราง ใช้ BorderLines.Left+Right+Bottom ──
        private static float ChargeRow(Base b,
            float[] cx, float[] cw, float y, float lh,
            string label, string units, string rate, decimal amount)
        {
            // Negative amounts print in parentheses without a minus sign, so -150.5 gives
            // "(150.50)"; zero and positive amounts use plain N2. cx and cw need at least four
            // entries.
            string amtStr = amount < 0 ? "(" + Math.Abs(amount).ToString("N2") + ")" : amount.ToString("N2");
            var cells = new[] { label, units, rate, amtStr };
            var withs = new[] { HorzAlign.Left, HorzAlign.Center, HorzAlign.Center, HorzAlign.Right };
            for (int j = 0; j < 4; j++)
            {
                var tc = MakeText(b, cells[j], cx[j], y, cw[j], lh, 9f, FontStyle.Regular, withs[j]);
                tc.Border.Lines = BorderLines.Left | BorderLines.Right | BorderLines.Bottom;
            }
            return y + lh;
        }
        private static string Str(DataRow r, string col)
        {
            // Returns "-" for both an absent column and DBNull, so callers cannot tell the two
            // apart. Otherwise the value is converted with the current culture.
            if (!r.Table.Columns.Contains(col) || r[col] == DBNull.Value) return "-";
            return Convert.ToString(r[col]);
        }
        private static decimal Dec(DataRow r, string col)
        {
            // Follows the same rule as Str with 0 as the fallback. Convert.ToDecimal throws if the
            // value is not numeric.
            if (!r.Table.Columns.Contains(col) || r[col] == DBNull.Value) return 0;
            return Convert.ToDecimal(r[col]);
        }
    }
}
