/*
 * Exposes a small HTTP API under the api prefix for a mobile meter-reading page. GET rooms returns
 * the rooms for a year-month. GET info reports the host address, the port and a page URL for each
 * local adapter. POST meters passes submitted readings to MeterReadingService for syncing.
 * Exceptions become a 500 response that carries only the exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RentRoomVs2026_01.Api.Models;
using RentRoomVs2026_01.Core;

namespace RentRoomVs2026_01.Api
{
    [RoutePrefix("api")]
    public class MeterApiController : ApiController
    {
        [HttpGet]
        [Route("rooms")]
        public IHttpActionResult GetRooms(string yearMonth = null)
        {
            try
            {
                List<RoomMeterDto> result = MeterReadingService.GetRoomsForMeterReading(yearMonth);

                // On success the response always names the period it used. When yearMonth is
                // blank, the service's current year-month is echoed back so the client knows which
                // month the rooms belong to.
                string yearMonthApi = string.IsNullOrWhiteSpace(yearMonth)
                    ? MeterReadingService.GetCurrentYearMonth()
                    : yearMonth;
                return Ok(new { yearMonth = yearMonthApi, rooms = result });
            }
            catch (Exception ex)
            {
                return Content(HttpStatusCode.InternalServerError, new { error = ex.Message });
            }
        }

        [HttpGet]
        [Route("info")]
        public IHttpActionResult GetInfo()
        {
            // Prefers the port the running host reports. If that value is zero or negative, the
            // configured setting is used instead.
            int port = MeterApiHost.Port > 0
                ? MeterApiHost.Port
                : MeterApiSettings.Port;

            var ips = MeterApiHost.GetAllLocalIPv4Addresses();

            return Ok(new
            {
                mobilePageUrl = MeterApiHost.MobilePageUrl,
                baseUrl = string.IsNullOrWhiteSpace(MeterApiHost.BaseUrl)
                    ? string.Empty
                    : MeterApiHost.BaseUrl.TrimEnd('/'),
                port,
                localIpAddresses = ips.Select(ip => new
                {
                    address     = ip.Address,
                    adapterName = ip.AdapterName,
                    isPrimary   = ip.IsPrimary,
                    isVirtual   = ip.IsVirtual,
                    mobilePageUrl = MeterApiHost.GetMobilePageUrlForIp(ip.Address)
                })
            });
        }

        [HttpPost]
        [Route("meters")]
        public IHttpActionResult PostMeters([FromBody] MeterSyncRequest request)
        {
            try
            {
                // A null body, a missing list and an empty list are all rejected with 400 before
                // the service is called. The Thai text says there is no meter data to sync.
                if (request == null || request.Readings == null || request.Readings.Count == 0)
                {
                    return BadRequest("ไม่มีข้อมูลมิเตอร์สำหรับ sync");
                }

                MeterSyncResult result = MeterReadingService.SyncMeterReadings(request.Readings);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return Content(HttpStatusCode.InternalServerError, new { error = ex.Message });
            }
        }
    }
}
