using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Ixtelin_Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DraveNor.Tests
{
    /// <summary>
    /// Drives Form_Main on the test's thread as Program does, with the stand-in's device file.
    /// </summary>
    static class Ui
    {
        public const string OlderWired = "10D6 0A60 1.0.1\n10D6 0A61 1.0.2\n";
        public const string OlderSpeaker = "10D6 0570 1.0.1 1.0.2 1.0.1 1 1\n";

        public static string DeviceFile;

        /// <summary>
        /// Loads the settings of App.config (the wireless speaker), lets the test change them, and
        /// plugs the devices of the given device file text.
        /// </summary>
        public static void Setup(string devices, Action<Common.ProductInfo> product = null)
        {
            Common.Info = Common.ProductInfo.Load();
            product?.Invoke(Common.Info);
            Common.NextPage = PageIndex.Close;
            DeviceFile = Path.Combine(Path.GetTempPath(), "ixtelin-devices-" + Guid.NewGuid().ToString("N") + ".txt");
            Plug(devices);
            Environment.SetEnvironmentVariable("IXTELIN_DEVICES", DeviceFile);
        }

        public static void Plug(string devices) => File.WriteAllText(DeviceFile, devices);

        public static string Devices() => File.ReadAllText(DeviceFile);

        /// <summary>The wired headset: dongle 0A60, headset 0A61.</summary>
        public static void Wired(Common.ProductInfo info)
        {
            info.is_wireless = false;
            info.dongle_pid = "0A60";
            info.device_pid = "0A61";
        }

        public static Form_Main Open()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var form = new Form_Main();
            form.Show();
            Pump(200);
            return form;
        }

        public static T Find<T>(Form form, string name) where T : Control => (T)form.Controls[name];

        public static void Pump(int ms) => WaitFor(() => false, ms / 1000.0);

        /// <summary>Pumps the window's messages until the condition holds, or the time is out.</summary>
        public static bool WaitFor(Func<bool> condition, double seconds = 10, Action each = null)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds) return false;
                Application.DoEvents();
                Thread.Sleep(10);
                each?.Invoke();
            }
            return true;
        }

        /// <summary>
        /// Answers the next message box with the button of that text, from inside its modal loop.
        /// The returned function gives the box's caption, or null while none has come.
        /// </summary>
        public static Func<string> Answer(string button)
        {
            string caption = null;
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box == null) return;
                timer.Stop();
                caption = box.Text;
                box.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
            };
            timer.Start();
            return () => caption;
        }

        /// <summary>
        /// Plays the OS's part: a WM_DEVICECHANGE arrival or removal of a USB device interface.
        /// </summary>
        public static void DeviceChange(Form form, string vid, string pid, bool arrival)
        {
            string name = $@"\\?\USB#VID_{vid}&PID_{pid}#0001#{{a5dcbf10-6530-11d2-901f-00c04fb951ed}}";
            int size = 28 + (name.Length + 1) * 2;
            IntPtr broadcast = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(new byte[size], 0, broadcast, size);
                Marshal.WriteInt32(broadcast, 0, size);
                Marshal.WriteInt32(broadcast, 4, 5); // DBT_DEVTYP_DEVICEINTERFACE
                Marshal.Copy(name.ToCharArray(), 0, broadcast + 28, name.Length);
                var m = Message.Create(form.Handle, 0x0219, (IntPtr)(arrival ? 0x8000 : 0x8004), broadcast);
                form.WindowTarget.OnMessage(ref m);
            }
            finally
            {
                Marshal.FreeHGlobal(broadcast);
            }
        }

        /// <summary>Sends a mouse message at a point of the control, as the OS does.</summary>
        public static void Mouse(Control control, int msg, int x, int y, bool leftButton)
        {
            var m = Message.Create(control.Handle, msg, (IntPtr)(leftButton ? 1 : 0), (IntPtr)((y << 16) | x));
            control.WindowTarget.OnMessage(ref m);
        }
    }
}
