/*
 * Narrows the window's device-change messages to USB arrivals and removals of the VID/PID pairs
 * added beforehand, and raises an event for each match. Start must get the window handle so that
 * Windows sends interface notifications. The window procedure must then pass every message to
 * Process, which reads the broadcast record from unmanaged memory and parses the device path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Ixtelin_Common
{
    public class DeviceListenerEvent : EventArgs
    {
        readonly Common.VidPid vidPid;
        readonly bool connected;

        public DeviceListenerEvent(Common.VidPid vidPid, bool connected)
        {
            this.vidPid = vidPid;
            this.connected = connected;
        }

        public Common.VidPid GetVidPid() { return vidPid; }
        public bool IsConnected() { return connected; }
    }

    /// <summary>
    /// Turns the window's WM_DEVICECHANGE arrival and removal messages for the registered devices
    /// into RaiseDeviceEvent. The event hands back the registered VidPid itself.
    /// </summary>
    public class DeviceListener
    {
        const int WM_DEVICECHANGE = 0x0219;
        const int DBT_DEVICEARRIVAL = 0x8000;
        const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4;

        /// <summary>
        /// Mirrors the Win32 header; dbcc_name is a single char only to mark where the
        /// variable-length, null-terminated UTF-16 device path begins.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public char dbcc_name;
        }

        [DllImport("user32.dll", EntryPoint = "RegisterDeviceNotificationW", SetLastError = true)]
        static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE notificationFilter, int flags);

        readonly List<Common.VidPid> devices = new List<Common.VidPid>();

        public event EventHandler<DeviceListenerEvent> RaiseDeviceEvent;

        public void AddDevice(Common.VidPid vidPid)
        {
            devices.Add(vidPid);
        }

        /// <summary>
        /// Registers the window for the device-interface notifications of every class.
        /// </summary>
        public void Start(IntPtr hwnd)
        {
            var filter = new DEV_BROADCAST_DEVICEINTERFACE { dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE };
            filter.dbcc_size = Marshal.SizeOf(filter);
            // With the all-interface-classes flag the filter's class GUID is ignored, so every
            // device interface reports here; the result is only logged, and a failed registration
            // leaves Process with no messages.
            IntPtr notification = RegisterDeviceNotification(hwnd, ref filter, DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);
            Common._logger.Info("Register device notification: {0}", notification != IntPtr.Zero);
        }

        public void Process(ref Message m)
        {
            if (m.Msg != WM_DEVICECHANGE || m.LParam == IntPtr.Zero) return;
            long change = m.WParam.ToInt64();
            if (change != DBT_DEVICEARRIVAL && change != DBT_DEVICEREMOVECOMPLETE) return;
            // Offset 4 is dbcc_devicetype, just after the four-byte dbcc_size.
            if (Marshal.ReadInt32(m.LParam, 4) != DBT_DEVTYP_DEVICEINTERFACE) return;
            string name = Marshal.PtrToStringUni(m.LParam + (int)Marshal.OffsetOf(typeof(DEV_BROADCAST_DEVICEINTERFACE), "dbcc_name"));
            // A path such as \\?\USB#VID_10D6&PID_0A61#... gives the groups 10D6 and 0A61.
            Match match = Regex.Match(name, "VID_([0-9A-F]{4})&PID_([0-9A-F]{4})", RegexOptions.IgnoreCase);
            if (!match.Success) return;
            // VID and PID must both match, ignoring case; if a pair was added twice, the first one
            // added is returned.
            Common.VidPid device = devices.Find(d =>
                string.Equals(d.GetVID(), match.Groups[1].Value, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(d.GetPID(), match.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
            // Handlers run synchronously on the thread that called Process, before it returns.
            if (device != null) RaiseDeviceEvent?.Invoke(this, new DeviceListenerEvent(device, change == DBT_DEVICEARRIVAL));
        }
    }
}
