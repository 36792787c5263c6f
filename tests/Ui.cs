using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DraveNor.Localization;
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

        static readonly List<System.Windows.Forms.Timer> answers = new List<System.Windows.Forms.Timer>();

        /// <summary>
        /// Loads the settings of App.config (the wireless speaker), lets the test change them, and
        /// plugs the devices of the given device file text.
        /// </summary>
        public static void Setup(string devices, Action<Common.ProductInfo> product = null)
        {
            answers.ForEach(timer => timer.Stop()); // a failed test's answer must not reach the next one
            answers.Clear();
            Common.Info = Common.ProductInfo.Load();
            product?.Invoke(Common.Info);
            Common.NextPage = PageIndex.Close;
            Control.CheckForIllegalCrossThreadCalls = true; // as .NET does under a debugger: workers leave the controls to the window's thread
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
        /// The returned function gives the box's message (Mono keeps it in msgbox_text), or null
        /// while none has come.
        /// </summary>
        public static Func<string> Answer(string button)
        {
            string message = null;
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box == null) return;
                timer.Stop();
                message = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                var answer = box.Controls.OfType<Button>().FirstOrDefault(b => b.Text == button);
                if (answer != null) answer.PerformClick();
                else box.Close();
            };
            answers.Add(timer);
            timer.Start();
            return () => message;
        }

        /// <summary>
        /// Runs Program.Main, handing its open window to the step every 20 ms, and closes it after
        /// two minutes. Returns the message of the page that follows, if one does.
        /// </summary>
        public static string RunProgram(Action<Form_Main> step)
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var watch = Stopwatch.StartNew();
            var timer = new System.Windows.Forms.Timer { Interval = 20 };
            timer.Tick += (sender, e) =>
            {
                var form = Application.OpenForms.OfType<Form_Main>().FirstOrDefault();
                if (form != null && watch.Elapsed.TotalMinutes > 2) form.Close();
                else if (form != null) step(form);
            };
            var page = Answer("OK");
            timer.Start();
            try
            {
                Program.Main();
            }
            finally
            {
                timer.Stop();
            }
            return page();
        }

        /// <summary>
        /// Presses UPDATE as a person does, a moment after it is offered, then records each new
        /// value of the bar, up to the one it shows as the window closes, with the flash's own
        /// progress as the stand-in shows it in the data mapping at that moment.
        /// </summary>
        public static Action<Form_Main> Updater(List<(int value, double own)> samples)
        {
            IntPtr mapping = ActionsCommandsLib.CreateFileMapping(-1, IntPtr.Zero, ActionsCommandsLib.FileMapProtection.PageReadWrite, 0, 128, "ACTIONS_EXE_HID_DATA_MEMERY");
            IntPtr progress = ActionsCommandsLib.MapViewOfFile(mapping, ActionsCommandsLib.FileMapAccess.FileMapAllAccess, 0, 0, 0);
            var offered = new Stopwatch();
            Form_Main watched = null;
            Action<Form_Main> record = form =>
            {
                int value = Find<CustomProgressBar.CustomProgressBar>(form, "progressBarupdate").Value;
                if (value != 0 && (samples.Count == 0 || samples[samples.Count - 1].value != value))
                    samples.Add((value, double.Parse(Marshal.PtrToStringAnsi(progress), CultureInfo.InvariantCulture)));
            };
            return form =>
            {
                if (form.IsDisposed) return;
                if (form != watched) form.FormClosing += (sender, e) => record((Form_Main)sender);
                watched = form;
                var update = Find<Button>(form, "buttonUpdate");
                if (!update.Enabled || update.Text != ResourceStr.update) offered.Reset();
                else if (!offered.IsRunning) offered.Start();
                else if (offered.ElapsedMilliseconds > 300) update.PerformClick();
                record(form);
            };
        }

        /// <summary>
        /// Asserts that the bar showed each component's own progress in that component's band, the
        /// bands in the order given: a value less its own progress scaled to the band's width
        /// leaves the band's start, within two of the stand-in's steps (it may step on while the
        /// test samples).
        /// </summary>
        public static void AssertBands(List<(int value, double own)> samples, params int[] starts)
        {
            string seen = "bar@own: " + string.Join(", ", samples.Select(s => s.value + "@" + s.own));
            var order = samples.Select(s => starts.Where(start => Math.Abs(s.value - (int)(s.own / starts.Length) - start) <= 5).ToList())
                .Select(band => { Assert.True(band.Count == 1, seen); return band[0]; }).ToList();
            Assert.Equal(order.OrderBy(start => start), order);
            Assert.Equal(starts, order.Distinct());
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
