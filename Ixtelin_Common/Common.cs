using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using NLog;

namespace Ixtelin_Common
{
    /// <summary>
    /// The page that follows the updater window once it closes.
    /// </summary>
    public enum PageIndex
    {
        Close,
        FormCongratulation
    }

    public static class Common
    {
        /// <summary>
        /// The product settings, read from the program's App.config (one product per file).
        /// The firmware paths are taken relative to the program's folder.
        /// </summary>
        public class ProductInfo
        {
            public string product_name;
            public bool is_dummy;
            public bool is_wireless;
            public string dongle_vid;
            public string dongle_pid;
            public string device_vid;
            public string device_pid;
            public string dongle_version;
            public string speaker_version;
            public string dsp_version;
            public string dongle_fw_path;
            public string speaker_fw_path;
            public string dsp_fw_path;

            public static ProductInfo Load()
            {
                var settings = ConfigurationManager.AppSettings;
                return new ProductInfo
                {
                    product_name = settings["product_name"] ?? string.Empty,
                    is_dummy = Convert.ToBoolean(settings["is_dummy"]),
                    is_wireless = Convert.ToBoolean(settings["is_wireless"]),
                    dongle_vid = settings["dongle_vid"],
                    dongle_pid = settings["dongle_pid"],
                    device_vid = settings["device_vid"],
                    device_pid = settings["device_pid"],
                    dongle_version = settings["dongle_version"],
                    speaker_version = settings["speaker_version"],
                    dsp_version = settings["dsp_version"],
                    dongle_fw_path = FullPath(settings["dongle_fw_path"]),
                    speaker_fw_path = FullPath(settings["speaker_fw_path"]),
                    dsp_fw_path = FullPath(settings["dsp_fw_path"])
                };
            }

            static string FullPath(string path)
            {
                return string.IsNullOrEmpty(path) ? string.Empty : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            }
        }

        /// <summary>
        /// A USB device by its hexadecimal VID and PID, as the settings write them.
        /// </summary>
        public class VidPid
        {
            readonly string vid;
            readonly string pid;

            public VidPid(string vid, string pid)
            {
                this.vid = vid;
                this.pid = pid;
            }

            public string GetVID() { return vid; }
            public string GetPID() { return pid; }
        }

        public static ProductInfo Info = ProductInfo.Load();
        public static PageIndex NextPage = PageIndex.Close;
        public static readonly NLog.Logger _logger = LogManager.GetLogger("DraveNor");

        // The theme: lit steps and the header, done steps, the update button's text.
        public static readonly Color greendarktheme = Color.FromArgb(68, 214, 44);
        public static readonly Color lightgray = Color.LightGray;
        public static readonly Color btnfontcolor = Color.White;

        // The layout, from the designer's: the header's room beside the close box, the buttons'
        // distance from the bottom edge and the gap between them.
        public const int logowidth = 65;
        public const int hspacebtnbottom = 25;
        public const int wspacebutton = 23;
    }

    public static class STATE
    {
        /// <summary>
        /// True when the settings say the device is reached over the air through the dongle.
        /// </summary>
        public static bool IsWirelessUpdatingWay()
        {
            return Common.Info.is_wireless;
        }
    }

    /// <summary>
    /// The maker's protocol interface. The updater only creates it.
    /// </summary>
    public class IxtelinProtocolInterface
    {
    }
}
