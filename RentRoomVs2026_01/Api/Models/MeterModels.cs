/*
 * Plain data shapes the meter API exchanges with the phone page as JSON: a room entry with
 * previous readings and optional current ones, one sent reading, a batch of readings, and a batch
 * result with counts and messages.
 */
using System.Collections.Generic;

namespace RentRoomVs2026_01.Api.Models
{
    /// <summary>A room with an active contract, with its last readings, for the mobile page.</summary>
    public sealed class RoomMeterDto
    {
        public int RoomId { get; set; }
        public string RoomNumber { get; set; }
        public string TenantName { get; set; }
        public string YearMonth { get; set; }
        public int PreviousWater { get; set; }
        public int PreviousElectric { get; set; }
        public int? BillAid { get; set; }
        public int? CurrentWater { get; set; }
        public int? CurrentElectric { get; set; }
    }

    /// <summary>One room's readings sent from a phone.</summary>
    public sealed class MeterReadingDto
    {
        public int RoomId { get; set; }
        public string YearMonth { get; set; }
        public int WaterMeter { get; set; }
        public int ElectricMeter { get; set; }
    }

    public sealed class MeterSyncRequest
    {
        public List<MeterReadingDto> Readings { get; set; }
    }

    public sealed class MeterSyncResult
    {
        public int SuccessCount { get; set; }
        public int FailedCount { get; set; }
        /// <summary>
        /// Messages starts as an empty list, so messages can be added without a null check.
        /// Readings in MeterSyncRequest has no initializer and is null until set.
        /// </summary>
        public List<string> Messages { get; set; } = new List<string>();
    }
}
