/*
 * Keeps the meter API settings in the executable's appSettings: whether it is on, its listening
 * port, and the IP address put into printed QR codes. Each getter reopens the config file on every
 * read and falls back to a default when a key is missing or cannot be parsed. Save checks the
 * port, writes all three keys, then raises SettingsChanged so that subscribers can react to the
 * new values.
 */
using System;
using System.Configuration;

namespace RentRoomVs2026_01
{
    public static class MeterApiSettings
    {
        public static event EventHandler SettingsChanged;

        /// <summary>
        /// False unless the stored text parses as a boolean true; bool.TryParse ignores case, so
        /// "True" gives true, while "yes", "1" or a missing key give false.
        /// </summary>
        public static bool IsEnabled
        {
            get
            {
                string value = ReadSetting("MeterApiEnabled");
                if (string.IsNullOrWhiteSpace(value))
                {
                    return false;
                }

                bool enabled;
                return bool.TryParse(value, out enabled) && enabled;
            }
        }

        public static int Port
        {
            get
            {
                // 9080 is returned when the key is missing or not an integer; a parsed value is
                // returned as it stands, without the 1024 to 65535 range that Save enforces, so a
                // hand-edited "80" comes back as 80.
                int port = 9080;
                string value = ReadSetting("MeterApiPort");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    int parsed;
                    if (int.TryParse(value, out parsed))
                    {
                        port = parsed;
                    }
                }

                return port;
            }
        }

        /// <summary>
        /// IP ที่ฝังใน QR สำหรับพิมพ์ส่ง Web API
        /// </summary>
        public static string QrIpAddress
        {
            get
            {
                string value = ReadSetting("MeterApiQrIpAddress");
                return string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim();
            }
        }

        public static void Save(bool enabled, int port, string qrIpAddress)
        {
            // Throws before anything is written, so an out-of-range port leaves all three settings
            // as they were and raises no event.
            if (port < 1024 || port > 65535)
            {
                throw new ArgumentOutOfRangeException("port", "พอร์ตต้องอยู่ระหว่าง 1024 ถึง 65535");
            }

            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            SetAppSetting(config, "MeterApiEnabled", enabled ? "true" : "false");
            SetAppSetting(config, "MeterApiPort", port.ToString());
            SetAppSetting(config, "MeterApiQrIpAddress",
                string.IsNullOrWhiteSpace(qrIpAddress) ? string.Empty : qrIpAddress.Trim());
            // Writes to the executable's config file, which the getters above read through
            // ReadSetting, so they return the new values at once; RefreshSection drops the cached
            // appSettings section where the runtime reloads it.
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");

            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a null reference; the sender is null
            // because the event is static.
            EventHandler handler = SettingsChanged;
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reads the config file itself: Mono's RefreshSection does not reload
        /// ConfigurationManager.AppSettings after Save.
        /// </summary>
        private static string ReadSetting(string key)
        {
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key]?.Value;
        }

        private static void SetAppSetting(Configuration config, string key, string value)
        {
            // Adds the key when the file lacks it and otherwise overwrites its value in place, so
            // Save works on a config file that has none of these keys yet.
            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                config.AppSettings.Settings[key].Value = value;
            }
        }
    }
}
