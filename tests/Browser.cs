/*
 * Runs a page in a throwaway headless Chromium and hands back what a script computes there.
 * Evaluate starts the browser with its own temporary profile, reads the debugging port from a file
 * Chromium writes into that profile, and picks the first page target. It then talks to that target
 * over a WebSocket through Send and Receive. Commands carry ids 1 to 3 and go strictly in order:
 * enable page events, navigate, wait for the load event, then evaluate. The browser is killed and
 * its profile removed whether evaluation succeeds or throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace RentRoom.Tests
{
    /// <summary>Headless Chromium, driven through its DevTools protocol the way a phone's browser opens a page.</summary>
    public static class Browser
    {
        /// <summary>Loads url, then evaluates script (which may return a promise) in the page and returns its value.</summary>
        public static string Evaluate(string url, string script)
        {
            // A new profile per call keeps runs apart and gives a known folder in which to look
            // for DevToolsActivePort.
            string profile = Path.Combine(Path.GetTempPath(), "rentroom-chromium-" + Guid.NewGuid().ToString("N"));
            var chromium = Process.Start(new ProcessStartInfo("chromium", "--headless --no-sandbox --disable-gpu --disable-quic " +
                "--no-first-run --disable-background-networking --disable-component-update --disable-sync " +
                "--remote-debugging-port=0 --user-data-dir=" + profile + " about:blank") { UseShellExecute = false, RedirectStandardError = true });
            // Standard error is redirected and drained asynchronously so Chromium never blocks on
            // a full pipe; what it writes is discarded.
            chromium.ErrorDataReceived += (s, e) => { };
            chromium.BeginErrorReadLine();
            try
            {
                string portFile = Path.Combine(profile, "DevToolsActivePort");
                // Port 0 lets Chromium choose a free port and write it as the file's first line;
                // this waits up to 300 × 100 ms = 30 s, and if the file never appears ReadAllLines
                // throws while the finally block still kills the browser.
                for (int i = 0; i < 300 && !File.Exists(portFile); i++) Thread.Sleep(100);
                string port = File.ReadAllLines(portFile)[0];
                string socketUrl;
                using (var http = new HttpClient())
                    socketUrl = (string)JArray.Parse(http.GetStringAsync("http://127.0.0.1:" + port + "/json/list").Result)
                        .First(t => (string)t["type"] == "page")["webSocketDebuggerUrl"];
                using (var socket = new ClientWebSocket())
                {
                    socket.ConnectAsync(new Uri(socketUrl), CancellationToken.None).Wait();
                    // Page.enable must come before navigating, otherwise Page.loadEventFired is
                    // never delivered and the loop below would stop only when Receive times out.
                    Send(socket, 1, "Page.enable", new JObject());
                    Send(socket, 2, "Page.navigate", new JObject { ["url"] = url });
                    while ((string)Receive(socket)["method"] != "Page.loadEventFired") { }
                    Send(socket, 3, "Runtime.evaluate", new JObject { ["expression"] = script, ["awaitPromise"] = true, ["returnByValue"] = true });
                    JObject answer;
                    // Events and earlier replies are skipped until the reply to id 3 arrives.
                    while ((int?)(answer = Receive(socket))["id"] != 3) { }
                    // When the reply holds no value, the whole reply is returned as text instead.
                    return (string)answer.SelectToken("result.result.value") ?? answer.ToString();
                }
            }
            finally
            {
                chromium.Kill();
                chromium.WaitForExit();
                // A profile folder that cannot be deleted yet is left behind rather than failing
                // the call.
                try { Directory.Delete(profile, true); } catch (IOException) { }
            }
        }

        private static void Send(ClientWebSocket socket, int id, string method, JObject parameters)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(new JObject { ["id"] = id, ["method"] = method, ["params"] = parameters }.ToString());
            socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
        }

        private static JObject Receive(ClientWebSocket socket)
        {
            // One protocol message may arrive in several frames, so they are appended here until
            // EndOfMessage; the 30 s limit applies to each frame, so a silent browser fails
            // instead of hanging.
            var message = new MemoryStream();
            var buffer = new byte[8192];
            WebSocketReceiveResult part;
            do
            {
                var receiving = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (!receiving.Wait(TimeSpan.FromSeconds(30))) throw new TimeoutException("Chromium did not answer");
                part = receiving.Result;
                message.Write(buffer, 0, part.Count);
            } while (!part.EndOfMessage);
            return JObject.Parse(Encoding.UTF8.GetString(message.ToArray()));
        }
    }
}
