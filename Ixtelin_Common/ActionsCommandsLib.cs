/*
 * Declares the native calls the updater and its tests use: a named memory mapping through
 * kernel32, firmware download through the HID library, and device queries through the command
 * library. The queries take the handle that OpenDevice returns, and the version queries fill a
 * buffer the caller allocates, with its size passed as length.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Ixtelin_Common
{
    /// <summary>
    /// The native calls of the updater: kernel32's named file mapping, the vendor's HID firmware
    /// download library (ActHID.dll, 1 = success) and the vendor's device command library.
    /// </summary>
    public static class ActionsCommandsLib
    {
        const string HidLib = "ActHID.dll";
        const string CommandLib = "ActionsCommands.dll";

        public enum FileMapProtection : uint
        {
            /// <summary>
            /// 0x04 is the Windows PAGE_READWRITE protection for the mapping.
            /// </summary>
            PageReadWrite = 0x04
        }

        public enum FileMapAccess : uint
        {
            FileMapAllAccess = 0xF001F
        }

        /// <summary>
        /// hFile is an int so callers can pass -1, the invalid handle value, which backs the
        /// mapping with the paging file instead of a disk file; the name is marshaled as ANSI.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFileMappingA", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr CreateFileMapping(int hFile, IntPtr lpAttributes, FileMapProtection flProtect, uint dwMaximumSizeHigh, uint dwMaximumSizeLow, string lpName);

        /// <summary>
        /// A dwNumberOfBytesToMap of 0 maps from the offset to the end of the mapping.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, FileMapAccess dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, uint dwNumberOfBytesToMap);

        [DllImport(HidLib)]
        public static extern int ActHID_IniDev(ushort vid, ushort pid, byte[] reportIds, byte[] reportNum);

        [DllImport(HidLib, CharSet = CharSet.Ansi)]
        public static extern int ActHID_DownFW(string path, int devIndex);

        [DllImport(CommandLib)]
        public static extern IntPtr OpenDevice(ushort vid, ushort pid, int index);

        [DllImport(CommandLib)]
        public static extern bool GetDongleVersionEx(IntPtr handle, [Out] byte[] version, int length);

        [DllImport(CommandLib)]
        public static extern bool GetVersionEx(IntPtr handle, [Out] byte[] version, int length);

        [DllImport(CommandLib)]
        public static extern bool GetDSPFWVersionEx(IntPtr handle, [Out] byte[] version, int length);

        [DllImport(CommandLib)]
        public static extern bool GetWirelessConnectionStatus(IntPtr handle, ref bool connected);

        [DllImport(CommandLib)]
        public static extern bool GetDeviceChargingStatus(IntPtr handle, ref byte status);

        /// <summary>
        /// Blocks the calling thread; on the window's thread it also stops message handling for
        /// that time.
        /// </summary>
        public static void Delay(int ms)
        {
            Thread.Sleep(ms);
        }
    }
}
