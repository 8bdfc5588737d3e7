using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Http;

namespace RentRoomVs2026_01.Api
{
    /// <summary>
    /// Hosts MeterApiController's routes and the mobile page on MeterApiSettings.Port on every
    /// local address: HttpListener takes each request and System.Web.Http's HttpServer answers it.
    /// </summary>
    public static class MeterApiHost
    {
        /// <summary>
        /// GetManifestResourceStream matches the whole manifest name, so the page is found only if
        /// it is embedded under exactly this name. When it is not found the stream is null, CopyTo
        /// throws, and the catch in Handle answers 500.
        /// </summary>
        private const string MobilePageFile = "meter.html";
        /// <summary>
        /// Serializes Start and Stop, so two concurrent Start calls cannot both open a listener.
        /// </summary>
        private static readonly object _lock = new object();
        private static HttpListener _listener;
        /// <summary>
        /// One invoker serves every request handler until Stop disposes it and sets it to null.
        /// </summary>
        private static HttpMessageInvoker _invoker;

        public static bool IsRunning { get; private set; }
        public static int Port { get; private set; }
        public static string LastError { get; private set; }

        public static string BaseUrl => "http://" + GetQrAddress() + ":" + CurrentPort + "/";

        public static string MobilePageUrl => BaseUrl + "m";

        /// <summary>
        /// Port is reset to 0 by Stop, so a stopped host reports the configured port instead.
        /// </summary>
        private static int CurrentPort => Port > 0 ? Port : MeterApiSettings.Port;

        public static void Start()
        {
            lock (_lock)
            {
                // A second Start while running does nothing and keeps the current listener and
                // port.
                if (IsRunning)
                    return;

                // The setting is read once here, so a changed port takes effect only after Stop
                // and a new Start.
                int port = MeterApiSettings.Port;
                var listener = new HttpListener();
                // The "+" wildcard takes every host name on the port. Windows refuses this without
                // a URL reservation or admin rights, which is the case the catch below reports.
                listener.Prefixes.Add("http://+:" + port + "/");
                try
                {
                    listener.Start();
                }
                catch (Exception ex)
                {
                    // The failed listener is closed and the message with the netsh command is kept
                    // in LastError. The exception is then rethrown, wrapping the original, so
                    // nothing below runs and the host stays stopped.
                    listener.Close();
                    LastError = "Windows ไม่อนุญาตให้เปิดพอร์ต " + port + " (Access is denied หรือพอร์ตถูกใช้งานอยู่): " + ex.Message +
                        "\nให้สิทธิ์ด้วยคำสั่ง: netsh http add urlacl url=http://+:" + port + "/ user=Everyone";
                    throw new InvalidOperationException(LastError, ex);
                }

                var config = new HttpConfiguration();
                // Routes come from [Route] attributes. Removing the XML formatter leaves JSON as
                // the answer format. EnsureInitialized finishes the configuration before the first
                // request arrives.
                config.MapHttpAttributeRoutes();
                config.Formatters.Remove(config.Formatters.XmlFormatter);
                config.EnsureInitialized();
                // HttpServer runs the Web API pipeline in memory; the invoker hands it
                // HttpRequestMessage objects directly, with no second network hop.
                _invoker = new HttpMessageInvoker(new HttpServer(config));
                // These fields are set only after listener.Start succeeded, so a failed Start
                // changes nothing but LastError.
                _listener = listener;
                Port = port;
                LastError = null;
                IsRunning = true;
                // The listener is passed in so the loop ends with its own listener. Being a
                // background thread, it does not keep the process alive after the forms close.
                new Thread(() => Listen(listener)) { IsBackground = true, Name = "MeterApiHost" }.Start();
            }
        }

        public static void Stop()
        {
            lock (_lock)
            {
                if (_listener != null)
                {
                    // Closing the listener makes GetContext throw in the Listen thread, which ends
                    // its loop. Errors from Close are ignored so Stop still resets the state.
                    try { _listener.Close(); } catch { }
                    _listener = null;
                }
                _invoker?.Dispose();
                _invoker = null;
                IsRunning = false;
                Port = 0;
            }
        }

        private static void Listen(HttpListener listener)
        {
            // The loop exits when the listener stops listening or when GetContext throws, which
            // happens once the listener is closed.
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch { return; }
                // Each request runs on a pool thread so a slow one does not hold up accepting the
                // next. _invoker is read when the work item runs, not when it is queued.
                ThreadPool.QueueUserWorkItem(_ => Handle(context, _invoker));
            }
        }

        private static void Handle(HttpListenerContext context, HttpMessageInvoker invoker)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                // Trimming makes "/" into "" and "/m/" into "/m", so both spellings reach the page
                // branch below.
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                if (context.Request.HttpMethod == "GET" && (path == "" || path == "/m"))
                {
                    response.ContentType = "text/html; charset=utf-8";
                    using (Stream page = typeof(MeterApiHost).Assembly.GetManifestResourceStream(MobilePageFile))
                        page.CopyTo(response.OutputStream);
                    return;
                }

                // The full URL, query string included, is passed on for routing. Only the body and
                // its Content-Type are copied from the incoming request; other headers are not.
                var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url);
                if (context.Request.HasEntityBody)
                {
                    // The whole body is buffered in memory before being handed to the pipeline.
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    request.Content = new ByteArrayContent(body.ToArray());
                    // TryAddWithoutValidation keeps a malformed content type from throwing here.
                    if (!string.IsNullOrEmpty(context.Request.ContentType))
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", context.Request.ContentType);
                }

                // .Result blocks this pool thread until the pipeline answers. A failure arrives as
                // an AggregateException, which the catch turns into a 500 with the inner messages.
                using (HttpResponseMessage answer = invoker.SendAsync(request, CancellationToken.None).Result)
                {
                    // The status must be set before the first write to OutputStream, because the
                    // headers go out with the first bytes.
                    response.StatusCode = (int)answer.StatusCode;
                    if (answer.Content != null)
                    {
                        byte[] bytes = answer.Content.ReadAsByteArrayAsync().Result;
                        // The header text keeps parameters such as charset, e.g.
                        // "application/json; charset=utf-8".
                        response.ContentType = answer.Content.Headers.ContentType?.ToString();
                        response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // If part of the answer was already written, setting the status throws and the
                    // inner catch swallows it. Otherwise the client gets 500 with the exception
                    // chain as plain text.
                    response.StatusCode = 500;
                    byte[] bytes = Encoding.UTF8.GetBytes(GetFullExceptionMessage(ex));
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                catch { }
            }
            finally
            {
                // Close sends the response and frees the connection on every path. Its errors are
                // ignored because the client may already be gone.
                try { response.Close(); } catch { }
            }
        }

        /// <summary>
        /// Every up IPv4 address but loopback. The primary one is the first of a real adapter with
        /// a gateway, else the first real one.
        /// </summary>
        public static IList<LocalIpInfo> GetAllLocalIPv4Addresses()
        {
            var result = new List<LocalIpInfo>();
            var withGateway = new List<LocalIpInfo>();
            // An error while enumerating adapters stops the scan but keeps the addresses gathered
            // so far.
            try
            {
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                        continue;

                    IPInterfaceProperties props = nic.GetIPProperties();
                    string name = nic.Name + " " + nic.Description;
                    // The check is a case-insensitive substring match on name plus description;
                    // e.g. "vEthernet (Default Switch)" matches "vethernet".
                    bool isVirtual = new[] { "virtual", "vmware", "vbox", "hyper-v", "vethernet", "docker", "veth", "br-" }
                        .Any(word => name.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0);
                    // A gateway counts only if it is IPv4 and not 0.0.0.0.
                    bool hasGateway = props.GatewayAddresses.Any(g => g.Address.AddressFamily == AddressFamily.InterNetwork
                        && !g.Address.Equals(IPAddress.Any));
                    foreach (UnicastIPAddressInformation address in props.UnicastAddresses)
                    {
                        if (address.Address.AddressFamily != AddressFamily.InterNetwork)
                            continue;
                        var info = new LocalIpInfo { Address = address.Address.ToString(), AdapterName = nic.Name, IsVirtual = isVirtual };
                        result.Add(info);
                        // withGateway keeps adapter order, so the first physical adapter with a
                        // gateway becomes primary.
                        if (hasGateway && !isVirtual)
                            withGateway.Add(info);
                    }
                }
            }
            catch
            {
            }

            // Example: a Hyper-V adapter listed before Wi-Fi that has a gateway makes Wi-Fi
            // primary. With no gateway anywhere, the first non-virtual address wins; if all are
            // virtual, the first one; an empty list marks none.
            LocalIpInfo primary = withGateway.FirstOrDefault() ?? result.FirstOrDefault(x => !x.IsVirtual) ?? result.FirstOrDefault();
            if (primary != null)
                primary.IsPrimary = true;
            return result;
        }

        public static string GetMobilePageUrlForIp(string ipAddress)
        {
            // The address is used as given, with the same port rule as BaseUrl.
            return "http://" + ipAddress + ":" + CurrentPort + "/m";
        }

        public static string GetAllMobilePageUrlsText()
        {
            // Gives one URL per address, virtual adapters included, separated by new lines, or an
            // empty string when there are none.
            return string.Join(Environment.NewLine, GetAllLocalIPv4Addresses().Select(x => GetMobilePageUrlForIp(x.Address)));
        }

        public static string GetFullExceptionMessage(Exception ex)
        {
            var messages = new List<string>();
            // Walks the InnerException chain, dropping blank and repeated messages. Example: outer
            // "A" wrapping "A" wrapping "B" gives "A" and "B" on two lines.
            for (Exception current = ex; current != null; current = current.InnerException)
            {
                if (!string.IsNullOrWhiteSpace(current.Message) && !messages.Contains(current.Message))
                    messages.Add(current.Message);
            }
            return string.Join(Environment.NewLine, messages);
        }

        /// <summary>
        /// request chooses the elevated run. The result is true only when netsh finishes with exit
        /// code 0 within 30 seconds.
        /// </summary>
        public static bool TryRegisterUrlAcl(bool request)
        {
            return RunNetsh("http add urlacl url=http://+:" + CurrentPort + "/ user=Everyone", request);
        }

        public static bool TryEnsureFirewallRule(bool request)
        {
            return RunNetsh("advfirewall firewall add rule name=\"RentRoom Meter API " + CurrentPort +
                "\" dir=in action=allow protocol=TCP localport=" + CurrentPort, request);
        }

        private static bool RunNetsh(string arguments, bool elevated)
        {
            try
            {
                // The "runas" verb only works with UseShellExecute true, which is why elevated
                // sets both. A refused elevation makes Process.Start throw, and the catch returns
                // false.
                var info = new ProcessStartInfo("netsh", arguments) { UseShellExecute = elevated, CreateNoWindow = true };
                if (elevated)
                    info.Verb = "runas";
                using (Process process = Process.Start(info))
                {
                    // A netsh still running after 30 seconds gives false and is left running.
                    process.WaitForExit(30000);
                    return process.HasExited && process.ExitCode == 0;
                }
            }
            catch
            {
                return false;
            }
        }

        private static string GetQrAddress()
        {
            string saved = MeterApiSettings.QrIpAddress;
            // A saved address is used even if no current adapter has it.
            if (!string.IsNullOrWhiteSpace(saved))
                return saved;
            return GetAllLocalIPv4Addresses().FirstOrDefault(x => x.IsPrimary)?.Address ?? "localhost";
        }
    }
}
