/*
 * Moves monthly water and electricity meter readings between the API's DTOs and the tbl_Process
 * bill table. GetRoomsForMeterReading lists each room with a contract in the moved-in status, with
 * its previous reading and any bill already made for the month. SyncMeterReadings takes submitted
 * readings one by one, validates each, prices it with data from
 * RoomRentalCrudService.GetBillingAutoFillData, then updates the newest bill for that room and
 * month or inserts a new unpaid one. Months are "yyyy-MM" strings, defaulting to the current local
 * month, and are compared as text in SQL.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using RentRoomVs2026_01.Api.Models;

namespace RentRoomVs2026_01
{
    public static class MeterReadingService
    {
        public static string GetCurrentYearMonth()
        {
            // The zero-padded "yyyy-MM" form keeps the strings in calendar order when compared as
            // text, which the YearMonth < @YearMonth filter in the room query depends on.
            return DateTime.Now.ToString("yyyy-MM");
        }

        /// <summary>
        /// Rooms whose contracts lack the matching status are dropped by the inner join; a room
        /// with no earlier bill gets 0 for both previous readings through ISNULL.
        /// </summary>
        public static List<RoomMeterDto> GetRoomsForMeterReading(string yearMonth = null)
        {
            // A null or blank month means the current one; any other value is only trimmed, not
            // checked for format.
            string effectiveYearMonth = string.IsNullOrWhiteSpace(yearMonth)
                ? GetCurrentYearMonth()
                : yearMonth.Trim();

            List<RoomMeterDto> rooms = new List<RoomMeterDto>();

            // lp takes the latest bill of an earlier month as the previous reading, ordered by
            // Process_Date (or Date_Create when null) and then AID; cp is the newest bill of the
            // requested month, if any.
            const string sql = @"
                SELECT
                    r.Room_ID,
                    ISNULL(r.Room_Number, N'-') AS Room_Number,
                    ISNULL(t.Ten_Name, N'-') AS Ten_Name,
                    ISNULL(lp.CurrentWaterMeterReading, 0) AS PreviousWater,
                    ISNULL(lp.CurrentElectricMeterReading, 0) AS PreviousElectric,
                    cp.AID AS BillAid,
                    cp.CurrentWaterMeterReading,
                    cp.CurrentElectricMeterReading
                FROM tbl_Room r
                INNER JOIN tbl_Contracts c ON c.Room_ID = r.Room_ID AND c.Contract_Status = N'เข้าแล้ว'
                LEFT JOIN tbl_Tenants t ON t.Ten_ID = c.Ten_ID
                OUTER APPLY (
                    SELECT TOP 1
                        p.CurrentWaterMeterReading,
                        p.CurrentElectricMeterReading
                    FROM tbl_Process p
                    WHERE p.Room_ID = r.Room_ID AND p.YearMonth < @YearMonth
                    ORDER BY ISNULL(p.Process_Date, p.Date_Create) DESC, p.AID DESC
                ) lp
                OUTER APPLY (
                    SELECT TOP 1
                        p.AID,
                        p.CurrentWaterMeterReading,
                        p.CurrentElectricMeterReading
                    FROM tbl_Process p
                    WHERE p.Room_ID = r.Room_ID AND p.YearMonth = @YearMonth
                    ORDER BY p.AID DESC
                ) cp
                ORDER BY r.Room_Number";

            using (SqlConnection connection = DbHelper.GetConnection())
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@YearMonth", effectiveYearMonth);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // BillAid and both current readings stay null when cp finds no bill
                            // for the month, so a null BillAid marks a room not yet billed for
                            // that month.
                            rooms.Add(new RoomMeterDto
                            {
                                RoomId = Convert.ToInt32(reader["Room_ID"]),
                                RoomNumber = Convert.ToString(reader["Room_Number"]),
                                TenantName = Convert.ToString(reader["Ten_Name"]),
                                YearMonth = effectiveYearMonth,
                                PreviousWater = reader["PreviousWater"] == DBNull.Value
                                    ? 0
                                    : Convert.ToInt32(reader["PreviousWater"]),
                                PreviousElectric = reader["PreviousElectric"] == DBNull.Value
                                    ? 0
                                    : Convert.ToInt32(reader["PreviousElectric"]),
                                BillAid = reader["BillAid"] == DBNull.Value
                                    ? (int?)null
                                    : Convert.ToInt32(reader["BillAid"]),
                                CurrentWater = reader["CurrentWaterMeterReading"] == DBNull.Value
                                    ? (int?)null
                                    : Convert.ToInt32(reader["CurrentWaterMeterReading"]),
                                CurrentElectric = reader["CurrentElectricMeterReading"] == DBNull.Value
                                    ? (int?)null
                                    : Convert.ToInt32(reader["CurrentElectricMeterReading"])
                            });
                        }
                    }
                }
            }

            return rooms;
        }

        /// <summary>
        /// Each reading is processed on its own and counted as a success or a failure; a failure
        /// never stops the rest, and every reading adds exactly one message, in input order.
        /// </summary>
        public static MeterSyncResult SyncMeterReadings(IEnumerable<MeterReadingDto> readings)
        {
            MeterSyncResult result = new MeterSyncResult();
            // A null sequence returns zero counts with a single message rather than throwing.
            if (readings == null)
            {
                result.Messages.Add("ไม่มีข้อมูลสำหรับ sync");
                return result;
            }

            foreach (MeterReadingDto reading in readings)
            {
                string message;
                if (UpsertMeterReading(reading, out message))
                {
                    result.SuccessCount++;
                    result.Messages.Add(message);
                }
                else
                {
                    result.FailedCount++;
                    result.Messages.Add(message);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true with a success message or false with a reason; the checks that need no
        /// database come first, and nothing is written unless every check passes, since any
        /// exception is caught below.
        /// </summary>
        private static bool UpsertMeterReading(MeterReadingDto reading, out string message)
        {
            message = string.Empty;

            // A null entry counts as a failure with the same message as a room id of zero or less,
            // and never reaches the database.
            if (reading == null || reading.RoomId <= 0)
            {
                message = "รหัสห้องไม่ถูกต้อง";
                return false;
            }

            if (reading.WaterMeter < 0 || reading.ElectricMeter < 0)
            {
                message = string.Format("ห้อง {0}: ค่ามิเตอร์ต้องไม่ติดลบ", reading.RoomId);
                return false;
            }

            // Same default as GetRoomsForMeterReading: a blank month on the reading means the
            // current local month.
            string yearMonth = string.IsNullOrWhiteSpace(reading.YearMonth)
                ? GetCurrentYearMonth()
                : reading.YearMonth.Trim();

            try
            {
                // Rent, rates, fees, tenant and previous readings (from a month before this one)
                // all come from this lookup; an empty TenantId means no active contract, so no
                // bill is written.
                RoomRentalCrudService.BillingAutoFillData autoFill = RoomRentalCrudService.GetBillingAutoFillData(
                    reading.RoomId, null, yearMonth);

                if (string.IsNullOrWhiteSpace(autoFill.TenantId))
                {
                    message = string.Format("ห้อง {0}: ไม่พบสัญญาเช่าที่ใช้งานอยู่", reading.RoomId);
                    return false;
                }

                // The baseline comes from the database through autoFill; the DTO supplies only the
                // current readings.
                int previousWater = autoFill.PreviousWaterMeterReading;
                int previousElectric = autoFill.PreviousElectricMeterReading;

                // Readings must not go backwards: a previous water reading of 120 with a submitted
                // 110 is rejected here rather than billed as negative use.
                if (reading.WaterMeter < previousWater)
                {
                    message = string.Format(
                        "ห้อง {0}: มิเตอร์น้ำ ({1}) น้อยกว่างวดก่อน ({2})",
                        reading.RoomId, reading.WaterMeter, previousWater);
                    return false;
                }

                if (reading.ElectricMeter < previousElectric)
                {
                    message = string.Format(
                        "ห้อง {0}: มิเตอร์ไฟ ({1}) น้อยกว่างวดก่อน ({2})",
                        reading.RoomId, reading.ElectricMeter, previousElectric);
                    return false;
                }

                // After the checks above the difference is never negative; with previous 120 and
                // current 135, water usage is 15, and at a water rate of 18 the water cost is 270.
                int waterUsage = Math.Max(0, reading.WaterMeter - previousWater);
                int electricUsage = Math.Max(0, reading.ElectricMeter - previousElectric);
                // Usage is an int times a decimal rate, so each cost is exact here and no rounding
                // takes place in this method.
                decimal totalWaterCost = waterUsage * autoFill.WaterRate;
                decimal totalElectricCost = electricUsage * autoFill.ElectricityRate;
                decimal rentalAmount = autoFill.RentalAmount;
                // Worked total: rent 3000, water 270, electricity 40 units at 8 giving 320, and
                // fees of 100, 20, 0 and 0 make 3710.
                decimal totalAmount = rentalAmount + totalWaterCost + totalElectricCost
                                      + autoFill.CommonAreaFees + autoFill.WasteDisposalFees
                                      + autoFill.ParkingFees + autoFill.OtherFees;

                using (SqlConnection connection = DbHelper.GetConnection())
                {
                    connection.Open();
                    // Looks up the newest bill (highest AID) for the room and month, the same one
                    // cp shows in GetRoomsForMeterReading, so an update lands on the bill that
                    // list reports.
                    int? billAid = GetBillAid(connection, reading.RoomId, yearMonth);

                    if (billAid.HasValue)
                    {
                        // Every priced column is recomputed from the current autoFill values, so
                        // the bill's rent, rates and fees are replaced too; the net amount keeps
                        // any deduction already in TotalAmount_tare, e.g. 3710 with 500 deducted
                        // gives 3210, and Process_Date is set only when it was empty.
                        const string updateSql = @"
                            UPDATE tbl_Process
                            SET CurrentWaterMeterReading = @CurrentWater,
                                CurrentElectricMeterReading = @CurrentElectric,
                                PreviousWaterMeterReading = @PreviousWater,
                                PreviousElectricMeterReading = @PreviousElectric,
                                WaterUsage = @WaterUsage,
                                ElectricityUsage = @ElectricUsage,
                                TotalWaterCost = @TotalWaterCost,
                                TotalElectricityCost = @TotalElectricityCost,
                                RentalAmount = @RentalAmount,
                                WaterRate = @WaterRate,
                                ElectricityRate = @ElectricityRate,
                                Common_area_fees = @CommonFees,
                                Waste_disposal_fees = @WasteFees,
                                Parking_fees = @ParkingFees,
                                Other_fees = @OtherFees,
                                TotalAmount = @TotalAmount,
                                TotalAmount_net = @TotalAmount - ISNULL(TotalAmount_tare, 0),
                                Ten_ID = @Ten_ID,
                                Process_Date = ISNULL(Process_Date, GETDATE()),
                                Date_Update = GETDATE()
                            WHERE AID = @AID";

                        using (SqlCommand command = new SqlCommand(updateSql, connection))
                        {
                            AddMeterParameters(command, reading, yearMonth, autoFill,
                                previousWater, previousElectric, waterUsage, electricUsage,
                                totalWaterCost, totalElectricCost, rentalAmount, totalAmount);
                            // The update targets one bill by AID, so this parameter is added here
                            // rather than in the shared set.
                            command.Parameters.AddWithValue("@AID", billAid.Value);
                            command.ExecuteNonQuery();
                        }
                        message = string.Format("ห้อง {0}: อัปเดตมิเตอร์งวด {1} สำเร็จ", reading.RoomId, yearMonth);
                    }
                    else
                    {
                        // A new bill starts with PaymentStatus set to the unpaid status text and a
                        // deduction of 0, so its net amount equals its total.
                        const string insertSql = @"
                        INSERT INTO tbl_Process
                        (Room_ID, YearMonth, Ten_ID, RentalAmount,
                         PreviousWaterMeterReading, CurrentWaterMeterReading, WaterUsage, WaterRate, TotalWaterCost,
                         PreviousElectricMeterReading, CurrentElectricMeterReading, ElectricityUsage, ElectricityRate, TotalElectricityCost,
                         Common_area_fees, Waste_disposal_fees, Parking_fees, Other_fees,
                         TotalAmount, TotalAmount_tare, TotalAmount_net,
                         Process_Date, PaymentStatus, Date_Create)
                        VALUES
                        (@Room_ID, @YearMonth, @Ten_ID, @RentalAmount,
                         @PreviousWater, @CurrentWater, @WaterUsage, @WaterRate, @TotalWaterCost,
                         @PreviousElectric, @CurrentElectric, @ElectricUsage, @ElectricityRate, @TotalElectricityCost,
                         @CommonFees, @WasteFees, @ParkingFees, @OtherFees,
                         @TotalAmount, 0, @TotalAmount,
                         GETDATE(), N'ยังไม่ชำระ', GETDATE())";

                        using (SqlCommand command = new SqlCommand(insertSql, connection))
                        {
                            // The room id is bound only for the insert, because the update finds
                            // its row by AID instead.
                            command.Parameters.AddWithValue("@Room_ID", reading.RoomId);
                            AddMeterParameters(command, reading, yearMonth, autoFill,
                                previousWater, previousElectric, waterUsage, electricUsage,
                                totalWaterCost, totalElectricCost, rentalAmount, totalAmount);
                            command.ExecuteNonQuery();
                        }
                        message = string.Format("ห้อง {0}: บันทึกมิเตอร์งวด {1} สำเร็จ", reading.RoomId, yearMonth);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception from the autoFill lookup or the database write becomes a failed
                // result carrying the room id and the exception message, so one bad room does not
                // abort the batch.
                message = string.Format("ห้อง {0}: {1}", reading.RoomId, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the highest AID for the room and month, or null when there is none; the caller
        /// uses null to choose an insert over an update.
        /// </summary>
        private static int? GetBillAid(SqlConnection connection, int roomId, string yearMonth)
        {
            const string sql = @"
                SELECT TOP 1 AID
                FROM tbl_Process
                WHERE Room_ID = @Room_ID AND YearMonth = @YearMonth
                ORDER BY AID DESC";

            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@Room_ID", roomId);
                command.Parameters.AddWithValue("@YearMonth", yearMonth);
                object result = command.ExecuteScalar();
                return result == null || result == DBNull.Value ? (int?)null : Convert.ToInt32(result);
            }
        }

        /// <summary>
        /// Binds the values the insert and update share, so both paths write the same figures: the
        /// current readings from the submitted DTO, the rates and fees from autoFill, and the usage
        /// and totals computed by the caller.
        /// </summary>
        private static void AddMeterParameters(
            SqlCommand command,
            MeterReadingDto reading,
            string yearMonth,
            RoomRentalCrudService.BillingAutoFillData autoFill,
            int previousWater,
            int previousElectric,
            int waterUsage,
            int electricUsage,
            decimal totalWaterCost,
            decimal totalElectricCost,
            decimal rentalAmount,
            decimal totalAmount)
        {
            command.Parameters.AddWithValue("@YearMonth", yearMonth);
            command.Parameters.AddWithValue("@Ten_ID", autoFill.TenantId ?? string.Empty);
            command.Parameters.AddWithValue("@RentalAmount", rentalAmount);
            command.Parameters.AddWithValue("@PreviousWater", previousWater);
            command.Parameters.AddWithValue("@CurrentWater", reading.WaterMeter);
            command.Parameters.AddWithValue("@WaterUsage", waterUsage);
            command.Parameters.AddWithValue("@WaterRate", autoFill.WaterRate);
            command.Parameters.AddWithValue("@TotalWaterCost", totalWaterCost);
            command.Parameters.AddWithValue("@PreviousElectric", previousElectric);
            command.Parameters.AddWithValue("@CurrentElectric", reading.ElectricMeter);
            command.Parameters.AddWithValue("@ElectricUsage", electricUsage);
            command.Parameters.AddWithValue("@ElectricityRate", autoFill.ElectricityRate);
            command.Parameters.AddWithValue("@TotalElectricityCost", totalElectricCost);
            command.Parameters.AddWithValue("@CommonFees", autoFill.CommonAreaFees);
            command.Parameters.AddWithValue("@WasteFees", autoFill.WasteDisposalFees);
            command.Parameters.AddWithValue("@ParkingFees", autoFill.ParkingFees);
            command.Parameters.AddWithValue("@OtherFees", autoFill.OtherFees);
            command.Parameters.AddWithValue("@TotalAmount", totalAmount);
        }
    }
}
