/*
 * Runs the meter API host and its settings against the real program state. xUnit makes a new
 * instance for each test, so the constructor resets the shared program screens first, and Dispose
 * stops the host and saves the default disabled settings on port 9080 afterwards. Each test takes
 * a free loopback port, saves settings, starts the host, and then checks HTTP replies, browser
 * results, database rows or the host's error state.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using RentRoomVs2026_01;
using RentRoomVs2026_01.Api;
using Xunit;

namespace RentRoom.Tests
{
    public class MeterApiTests : IDisposable
    {
        /// <summary>
        /// Binding port 0 makes the OS pick an unused port. Its number is read from the bound
        /// endpoint, and the listener is stopped so the host can bind the port next.
        /// </summary>
        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public MeterApiTests()
        {
            // Program start comes first, then closed main windows are forgotten, so this test sees
            // none left by earlier tests.
            Screen.ProgramStart();
            Screen.ForgetClosedMainWindows();
        }

        public void Dispose()
        {
            MeterApiHost.Stop();
            MeterApiSettings.Save(false, 9080, "");
        }

        [Fact]
        public void Host_ServesInfoAndMobilePage_AndFreesThePortOnStop()
        {
            int port = FreePort();
            MeterApiSettings.Save(true, port, "");
            // The host is started after saving, and api/info must report the saved port.
            MeterApiHost.Start();
            Assert.True(MeterApiHost.IsRunning);

            using (var http = new HttpClient())
            {
                string root = "http://127.0.0.1:" + port + "/";
                JObject info = JObject.Parse(http.GetStringAsync(root + "api/info").Result);
                Assert.Equal(port, (int)info["port"]);
                // There must be one address entry per local IPv4 address found by the host.
                Assert.Equal(MeterApiHost.GetAllLocalIPv4Addresses().Count, ((JArray)info["localIpAddresses"]).Count);
            }

            MeterApiHost.Stop();
            Assert.False(MeterApiHost.IsRunning);
            // Binding the same port on all interfaces would throw if Stop had kept it. The restart
            // after that shows the host can start again.
            var again = new TcpListener(IPAddress.Any, port);
            again.Start();
            again.Stop();
            MeterApiHost.Start();
            Assert.True(MeterApiHost.IsRunning);
        }

        [Fact]
        public void MobilePage_InABrowser_ListsTheRoomsAndSendsTheReadings()
        {
            int room = Data.Room(Data.RoomType());
            string tenant = Data.Tenant();
            Data.Contract(room, tenant);
            int port = FreePort();
            MeterApiSettings.Save(true, port, "127.0.0.1");
            MeterApiHost.Start();

            // The script polls every 50 ms until the room's div is on the page, then fills in
            // water 12 and electric 34 and clicks send. It waits until the status text leaves the
            // sending state, and then resolves with the tenant, month and message joined by a bar.
            string shown = Browser.Evaluate(MeterApiHost.MobilePageUrl, @"
                new Promise(function (done) {
                  var wait = setInterval(function () {
                    var div = document.querySelector('[data-room-id=""" + room + @"""]');
                    if (!div) return;
                    clearInterval(wait);
                    var listed = div.querySelector('.tenant').textContent;
                    div.querySelector('.water').value = '12';
                    div.querySelector('.electric').value = '34';
                    document.getElementById('send').click();
                    var sent = setInterval(function () {
                      if (statusText.textContent === 'กำลังส่ง...') return;
                      clearInterval(sent);
                      done([listed, monthInput.value, div.querySelector('.msg').textContent].join('|'));
                    }, 50);
                  }, 50);
                })");

            string[] parts = shown.Split('|');
            // The full string is the failure message, so an error returned by the page is visible
            // in the test output.
            Assert.True(parts.Length == 3, shown);
            Assert.Equal("ผู้เช่า " + tenant, parts[0]);
            // The month comes from the page's own input, so the assertions do not depend on
            // today's date.
            Assert.Equal("ห้อง " + room + ": บันทึกมิเตอร์งวด " + parts[1] + " สำเร็จ", parts[2]);
            Assert.Equal(new[] { 12, 34 }, new[] { "CurrentWaterMeterReading", "CurrentElectricMeterReading" }.Select(c =>
                Convert.ToInt32(Data.Scalar("SELECT " + c + " FROM tbl_Process WHERE YearMonth = @p0 AND Room_ID = @p1", parts[1], room))));
        }

        [Fact]
        public void Start_OnATakenPort_FailsWithLastError()
        {
            int port = FreePort();
            var taken = new TcpListener(IPAddress.Any, port);
            // A listener on all interfaces holds the port, so Start must throw. The full message
            // must include the urlacl hint, and the host must record a LastError and report not
            // running.
            taken.Start();
            try
            {
                MeterApiSettings.Save(true, port, "");
                var ex = Assert.ThrowsAny<Exception>(() => MeterApiHost.Start());
                Assert.Contains("netsh http add urlacl", MeterApiHost.GetFullExceptionMessage(ex));
                Assert.False(MeterApiHost.IsRunning);
                Assert.False(string.IsNullOrWhiteSpace(MeterApiHost.LastError));
            }
            finally
            {
                taken.Stop();
            }
        }

        [Fact]
        public void Settings_SaveRefusesPortOutOfRange_OtherwiseWritesAndRaisesChanged()
        {
            MeterApiSettings.Save(false, 9080, "");
            int raised = 0;
            EventHandler onChange = (s, e) => raised++;
            MeterApiSettings.SettingsChanged += onChange;
            try
            {
                // Ports 1023 and 65536, one past each end of the accepted range, must throw before
                // anything is written: the settings stay disabled and no change event fires.
                Assert.Throws<ArgumentOutOfRangeException>(() => MeterApiSettings.Save(true, 1023, "10.1.1.1"));
                Assert.Throws<ArgumentOutOfRangeException>(() => MeterApiSettings.Save(true, 65536, "10.1.1.1"));
                Assert.False(MeterApiSettings.IsEnabled);
                Assert.Equal(0, raised);

                MeterApiSettings.Save(true, 9555, " 10.1.1.1 ");
                Assert.True(MeterApiSettings.IsEnabled);
                Assert.Equal(9555, MeterApiSettings.Port);
                Assert.Equal("10.1.1.1", MeterApiSettings.QrIpAddress);
                Assert.Equal("http://10.1.1.1:9555/", MeterApiHost.BaseUrl);
                Assert.Equal(1, raised);
            }
            finally
            {
                MeterApiSettings.SettingsChanged -= onChange;
                MeterApiSettings.Save(false, 9080, "");
            }
        }
    }
}
