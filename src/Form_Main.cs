/*
 * Runs a firmware update for a dongle and its paired headset or speaker. It finds the devices,
 * reads their versions, compares them with the targets in Common.Info and flashes each component
 * that is older. The mode is picked once at load by STATE.IsWirelessUpdatingWay: in wired mode,
 * device arrival events open each device directly; in wireless mode, a background worker polls the
 * dongle for the speaker link, the charging state and the DSP version. Pressing Update starts a
 * chain: OnStartUpdate initializes the native HID library, backgroundWorker_update_process sends
 * one firmware file, the timer reads progress text from a shared memory view, and
 * backgroundWorker_update_result waits until the device reports the target version. The result
 * worker's completion handler either starts the next component or closes toward the congratulation
 * page; failures go to OnUpdatingException.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;

using Ixtelin_Common;

namespace DraveNor
{
    public partial class Form_Main : Form
    {
        #region Variables

        /// <summary>
        /// Built in Form_Main_Load from the hex VID/PID strings in Common.Info and compared with
        /// ==, not Equals, against the VidPid carried by each listener event to tell dongle events
        /// from headset events.
        /// </summary>
        Common.VidPid dongleVidPid;
        Common.VidPid deviceVidPid;
        /// <summary>
        /// Receives window messages through WndProc, so its events are raised on the UI thread and
        /// may touch controls directly.
        /// </summary>
        DeviceListener devListener = new DeviceListener();
        IxtelinProtocolInterface ixtelin = new IxtelinProtocolInterface();

        /// <summary>
        /// Holds whichever device the code last opened through OpenDevice. The post-update result
        /// worker also stores the headset handle here when it waits for the headset rather than the
        /// dongle, and the wireless polling code keeps it open between passes.
        /// </summary>
        IntPtr mDongleHandle = IntPtr.Zero;
        IntPtr mDeviceHandle = IntPtr.Zero;
        /// <summary>
        /// Handles and views for two named 128-byte pagefile-backed mappings. After HID
        /// initialization the code reads the first view as a message string and logs it. Each
        /// progress tick reads the second view as the percentage text. The view pointers stay at
        /// their default if a mapping fails.
        /// </summary>
        IntPtr m_hMem = IntPtr.Zero;
        IntPtr m_hDataMem = IntPtr.Zero;
        IntPtr m_pMem;
        IntPtr m_pDataMem;

        /// <summary>
        /// Buffers passed unchanged to every ActHID_IniDev call; this form never reads them.
        /// </summary>
        Byte[] report_ids = new Byte[20];
        Byte[] report_nums = new Byte[1];
        /// <summary>
        /// Selects the component that the next firmware transfer targets: 0 for the dongle (or, in
        /// wired mode, the file chosen by is_dg_req_update), 1 for the speaker, 3 for the DSP. Both
        /// the progress mapping and the read-back check branch on this value.
        /// </summary>
        int device_index;

        /// <summary>
        /// Version strings in "a.b.c" form, filled by CheckDongleOrHeadsetConnection in wired mode
        /// and passed to OnComparedHeadsetVersion.
        /// </summary>
        string mDongleVersion = string.Empty;
        string mDeviceVersion = string.Empty;

        /// <summary>
        /// True from OnStartUpdate until the chain ends or Retry is chosen; while it is set, device
        /// plug and unplug events are ignored.
        /// </summary>
        bool isUpdating = false;
        /// <summary>
        /// Per-component update requests set by the compare methods. The result completion handler
        /// clears each one as its component finishes, and the chain ends once all three are false.
        /// </summary>
        bool is_dg_req_update = false;
        bool is_spk_req_update = false;
        bool is_dsp_req_update = false;
        /// <summary>
        /// Loop condition of the wireless polling worker. InitializeControlDatas sets it, and
        /// CheckDongleOrSpeakerConnection clears it right before comparing versions, which ends the
        /// loop.
        /// </summary>
        bool is_checking_conn = false;
        /// <summary>
        /// Number of components found to need an update, from 0 to 3. The progress tick uses it to
        /// split the bar into halves or thirds. It must be reset before each comparison, because
        /// the compare methods only increment it.
        /// </summary>
        int update_compo_counter = 0;
        /// <summary>
        /// Cached at load; every mode-dependent branch below reads this field rather than asking
        /// STATE again.
        /// </summary>
        bool is_wireless_updating_way = false;
        /// <summary>
        /// Keeps the 0570 label shift in OnCompareVersion from being applied more than once during
        /// the form's lifetime.
        /// </summary>
        bool is_labels_shifted = false;

        /// <summary>
        /// Wired-mode connection state, updated from device events and from InitializeControlDatas;
        /// the version comparison runs only when both are true.
        /// </summary>
        bool is_dongle_connected = false;
        bool is_headset_connected = false;
        bool is_all_devices_connected = false;
        #endregion

        public Form_Main()
        {
            InitializeComponent();
            // Hooks the form's controls into Logger right after the designer has created them.
            Logger.AttachControlLoggers(this);
        }
        private void Form_Main_Load(object sender, EventArgs e)
        {
            // Enables double-buffered user painting so the stretched background image redraws
            // without flicker.
            DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);

            //des form title
            labelHeader.Text = this.Text = String.Format(Localization.ResourceStr.Title, Common.Info.product_name.ToUpper());
            // Builds the title from a localized format string with the upper-cased product name,
            // and writes it to both the caption and the header label.
            labelHeader.ForeColor = Common.greendarktheme;
            if (Common.Info.is_dummy) labelHeader.Text += " (DUMMY)";

            // The mode must be known before the listener starts and before InitializeControlDatas
            // runs, because both branch on it.
            is_wireless_updating_way = STATE.IsWirelessUpdatingWay();

            dongleVidPid = new Common.VidPid(Common.Info.dongle_vid, Common.Info.dongle_pid);
            deviceVidPid = new Common.VidPid(Common.Info.device_vid, Common.Info.device_pid);
            // Only these two VID/PID pairs raise events; the listener receives messages through
            // the window handle that Start is given.
            devListener.AddDevice(dongleVidPid);
            devListener.AddDevice(deviceVidPid);
            devListener.RaiseDeviceEvent += DevListener_RaiseDeviceEvent;
            devListener.Start(Handle);
            is_all_devices_connected = false;

            #region memory map
            // Passing -1 as the file handle creates a pagefile-backed section shared by name; the
            // native library's output is read back from these views.
            m_hMem = ActionsCommandsLib.CreateFileMapping(-1, IntPtr.Zero, ActionsCommandsLib.FileMapProtection.PageReadWrite,
                0, 128, "ACTIONS_EXE_HID");
            if (m_hMem != IntPtr.Zero)
            {
                m_pMem = ActionsCommandsLib.MapViewOfFile(m_hMem, ActionsCommandsLib.FileMapAccess.FileMapAllAccess, 0, 0, 0);
            }

            m_hDataMem = ActionsCommandsLib.CreateFileMapping(-1, IntPtr.Zero, ActionsCommandsLib.FileMapProtection.PageReadWrite,
                0, 128, "ACTIONS_EXE_HID_DATA_MEMERY");
            if (m_hDataMem != IntPtr.Zero)
            {
                m_pDataMem = ActionsCommandsLib.MapViewOfFile(m_hDataMem, ActionsCommandsLib.FileMapAccess.FileMapAllAccess, 0, 0, 0);
            }
            #endregion
            // Runs before InitializeControlDatas, so the 0A5B step labels are already in place
            // when their text is set.
            CustomizedStepLocation();
            InitializeControlDatas();
        }
        /// <summary>
        /// Gives the device listener each window message first, then lets the form handle it as
        /// usual.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            devListener.Process(ref m);
            base.WndProc(ref m);
        }
        /// <summary>
        /// Keeps the page in step with device plug and unplug events. Each event is logged first;
        /// then, unless an update is running, arrivals re-probe the device and removals reset the
        /// page.
        /// </summary>
        private void DevListener_RaiseDeviceEvent(object sender, DeviceListenerEvent e)
        {
            string strLog = string.Format("Device Event: Vid={0}-Pid={1}, Connected={2}", e.GetVidPid().GetVID(), e.GetVidPid().GetPID(), e.IsConnected());
            Console.WriteLine(strLog);
            Common._logger.Info(strLog);

            // During flashing the device drops off and comes back; the result worker waits for
            // that itself, so a removal here must not reset the page.
            if (isUpdating) return;

            if (e.GetVidPid() == dongleVidPid)
            {
                // The dongle arrival that follows a headset event which completed the pair is
                // swallowed once. This keeps the version comparison from running twice; a removal
                // still resets the page.
                if (is_all_devices_connected) { is_all_devices_connected = false; if (e.IsConnected()) return; }
                if (e.IsConnected())
                {
                    // While wireless polling is active, the worker thread owns the dongle probing,
                    // so a dongle arrival is left to it.
                    if (is_checking_conn) return;

                    // Waits 500 ms on the UI thread before opening the device just announced.
                    Thread.Sleep(500);
                    // In wireless mode, a dongle arrival does no probing here; the polling worker
                    // handles it.
                    if (!is_wireless_updating_way)
                    {
                        is_dongle_connected = CheckDongleOrHeadsetConnection(true);
                        if (is_dongle_connected && is_headset_connected)
                        {
                            Console.WriteLine("headset is ready in dongle connecting event.");
                            Common._logger.Info("headset is ready in dongle connecting event.");
                            OnComparedHeadsetVersion(mDongleVersion, mDeviceVersion);
                        }
                    }
                }
                else
                {
                    // A removal during wireless polling only turns step 1 green again, marking it
                    // as not met; the worker keeps polling and picks the dongle up again.
                    if (is_checking_conn) { labelStep1.ForeColor = Common.greendarktheme; return; }
                    // Resets the whole page, which also re-probes; the flag is then forced to
                    // false, because the device that was just removed cannot count as connected.
                    InitializeControlDatas();
                    is_dongle_connected = false;
                    if (is_headset_connected) labelStep2.ForeColor = Common.lightgray;
                }
            }
            else if (e.GetVidPid() == deviceVidPid)
            {
                // Wireless mode talks to the speaker only through the dongle, so the headset's own
                // events carry nothing here.
                if (is_wireless_updating_way) return;
                if (e.IsConnected())
                {
                    Thread.Sleep(500);
                    is_headset_connected = CheckDongleOrHeadsetConnection(false);
                    if (is_dongle_connected && is_headset_connected)
                    {
                        // Marks that this headset event completed the pair, so the dongle arrival
                        // that follows is swallowed by the check at the top of the dongle branch.
                        is_all_devices_connected = true;
                        Console.WriteLine("dongle is ready in headset connecting event.");
                        Common._logger.Info("dongle is ready in headset connecting event.");
                        OnComparedHeadsetVersion(mDongleVersion, mDeviceVersion);
                    }
                }
                else
                {
                    // Resets the page after the headset is unplugged, then marks only the headset
                    // as gone; if the dongle is still in, step 1 goes back to light gray.
                    InitializeControlDatas();
                    is_headset_connected = false;
                    if (is_dongle_connected) labelStep1.ForeColor = Common.lightgray;
                }
            }
        }

        /// <summary>
        /// Puts the page back in its waiting state: layout, step texts, hidden version and progress
        /// controls, and a disabled Next button. It then starts detection again, as polling in
        /// wireless mode or as an immediate probe of both devices in wired mode. It is called at
        /// load, on every device removal and on Retry.
        /// </summary>
        private void InitializeControlDatas()
        {
            Cursor = Cursors.Default;

            // Resizes the form and swaps the background for the dongle PID before the step labels
            // are filled in.
            CustomizedDialogSize();
            labelStep1.Visible = true; labelStep2.Visible = true;
            // Three layouts: wireless mode shows three steps (dongle, speaker power, speaker
            // link); PID 0A5B shows three steps that begin with switching to USB mode; any other
            // PID shows two steps (dongle, headset). All step texts start in state 1 (green),
            // which marks them as pending.
            if (is_wireless_updating_way)
            {
                OnUpdateLabelText(labelStep1, Localization.ResourceStr.connectdongletoport, 1);
                OnUpdateLabelText(labelStep2, Localization.ResourceStr.turnonthespeaker, 1);
                OnUpdateLabelText(labelStep3, Localization.ResourceStr.connectthespeaker, 1);
                labelStep3.Visible = true;
            }
            else
            {
                if (Common.Info.dongle_pid == "0A5B")
                {
                    OnUpdateLabelText(labelStep1, Localization.ResourceStr.switchtousbmode, 1);
                    OnUpdateLabelText(labelStep2, Localization.ResourceStr.connectdongletoport, 1);
                    labelStep3.Visible = true;
                    OnUpdateLabelText(labelStep3, Localization.ResourceStr.connectheadset, 1);
                }
                else
                {
                    OnUpdateLabelText(labelStep1, Localization.ResourceStr.connectdongletoport, 1);
                    OnUpdateLabelText(labelStep2, Localization.ResourceStr.connectheadset, 1);
                    labelStep3.Visible = false;
                }
            }
            // Clears and hides every status and version label, so stale versions from an earlier
            // comparison never show up next to new ones.
            OnUpdateLabelText(labelPromptMessage, string.Empty, 1);
            OnUpdateLabelText(labelPrompt2, string.Empty, 1);
            OnUpdateLabelText(labelUpdatefw, string.Empty, 1);
            OnUpdateLabelText(labelUpdateprogress, string.Empty, 1);
            labelPromptMessage.Visible = false;
            labelPrompt2.Visible = false;
            labelUpdatefw.Visible = false;
            labelUpdateprogress.Visible = false;
            progressBarupdate.Value = 0;
            progressBarupdate.Visible = false;
            label_dgl_curr_ver.Visible = false;
            label_dgl_tgt_ver.Visible = false;
            label_spk_curr_ver.Visible = false;
            label_spk_tgt_ver.Visible = false;
            OnUpdateLabelText(label_dgl_curr_ver, string.Empty, 1);
            OnUpdateLabelText(label_dgl_tgt_ver, string.Empty, 1);
            OnUpdateLabelText(label_spk_curr_ver, string.Empty, 1);
            OnUpdateLabelText(label_spk_tgt_ver, string.Empty, 1);
            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
            // The button's text doubles as its state: buttonUpdate_Click compares it with the
            // localized "update" and "next" strings, so it must be set from the same resources.
            buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;
            buttonCancel.Text = Localization.ResourceStr.cancel;
            buttonUpdate.Text = Localization.ResourceStr.next;
            buttonUpdate.Enabled = false;
            buttonUpdate.ForeColor = Common.btnfontcolor;

            // The compare methods set or increment these, so they are cleared here first;
            // otherwise a Retry would keep an old request or double-count a component.
            isUpdating = false;
            is_dg_req_update = false; is_spk_req_update = false; is_dsp_req_update = false;
            update_compo_counter = 0;

            // The polling worker is started only when it is not already running, so a Retry or a
            // dongle removal during polling does not start it twice.
            if (is_wireless_updating_way)
            {
                is_checking_conn = true;
                if (!backgroundWorker_check_connection.IsBusy) backgroundWorker_check_connection.RunWorkerAsync();
            }
            else
            {
                // Probes both devices synchronously; each call also updates the current-version
                // label and the step colors for the device it finds.
                is_dongle_connected = CheckDongleOrHeadsetConnection(true);
                is_headset_connected = CheckDongleOrHeadsetConnection(false);
                if (is_dongle_connected && is_headset_connected) OnComparedHeadsetVersion(mDongleVersion, mDeviceVersion);
                Common._logger.Info(String.Format("Initialized datas: [Product:{0}, Dongle Conn:{1}-Headset Conn:{2}]", Common.Info.product_name, is_dongle_connected, is_headset_connected));
            }
        }
        /// <summary>
        /// Sets a label's text and color from any thread; state 0 gives light gray (done or
        /// informational), 1 gives the dark-theme green (pending or highlighted), and any other
        /// value gives silver. Off the UI thread it calls itself again through Invoke, which blocks
        /// until the UI thread has applied the change.
        /// </summary>
        private void OnUpdateLabelText(Label lab, string text, int state)
        {
            if (InvokeRequired)
            {
                Action<Label, string, int> act = OnUpdateLabelText;
                Invoke(act, new object[] { lab, text, state });
                return;
            }
            lab.Text = text;
            if (state == 0)
            {
                lab.ForeColor = Common.lightgray;
            }
            else if (state == 1)
            {
                lab.ForeColor = Common.greendarktheme;
            }
            else
            {
                lab.ForeColor = Color.Silver;
            }
        }
        /// <summary>
        /// PID 0570 gets a taller 720x750 layout; every other PID keeps 720x600 and picks its
        /// background by whether the PID is 0A5B.
        /// </summary>
        private void CustomizedDialogSize()
        {
            if (Common.Info.dongle_pid == "0570")
            {
                this.Size = new Size(720, 750);
                BackgroundImage = Properties.Resources.Carol_firmware_updater_v0_1_Steps;
            }
            else
            {
                this.Size = new Size(720, 600);
                if (Common.Info.dongle_pid == "0A5B")
                {
                    BackgroundImage = Properties.Resources.Valkyrie_T3_XBOX_firmware_updater_v0_1;
                }
                else
                {
                    BackgroundImage = Properties.Resources.Valkyrie_T3_PS_n_PC_firmware_updater_v0_1;
                }
            }
        }
        /// <summary>
        /// For PID 0A5B it moves step 2 up 10 px and step 3 up 25 px from their designer positions,
        /// for example step 3 from y=410 to y=385. Because it shifts the current position, it must
        /// run only once; Form_Main_Load is its only caller.
        /// </summary>
        private void CustomizedStepLocation()
        {
            this.Invoke(new Action(() =>
            {
                if (Common.Info.dongle_pid == "0A5B")
                {
                    Point posLabelStep2 = labelStep2.Location;
                    Point posLabelStep3 = labelStep3.Location;
                    labelStep2.Location = new Point(posLabelStep2.X, posLabelStep2.Y - 10);
                    labelStep3.Location = new Point(posLabelStep3.X, posLabelStep3.Y - 25);
                }
            }));
        }
        /// <summary>
        /// Opens the dongle (true) or headset (false) by VID/PID and reads its version. A device
        /// counts as connected only if it opens, the version read succeeds and the first three
        /// version bytes are not all zero. Any exception is logged and treated as not connected.
        /// </summary>
        private bool CheckDongleOrHeadsetConnection(bool bDongle)
        {
            try
            {
                if (bDongle)
                {
                    // The VID/PID settings are hex strings: "0A5B" parses to 0x0A5B = 2651. A
                    // string that is not valid hex throws, and the catch below turns that into
                    // false.
                    ushort ven = Convert.ToUInt16(Common.Info.dongle_vid, 16);
                    ushort pid = Convert.ToUInt16(Common.Info.dongle_pid, 16);
                    mDongleHandle = ActionsCommandsLib.OpenDevice(ven, pid, 0);
                    if (mDongleHandle == IntPtr.Zero) return false;
                    Byte[] bVer = new byte[4];
                    if (!ActionsCommandsLib.GetDongleVersionEx(mDongleHandle, bVer, 4)) return false;
                    Common._logger.Info(String.Format("Get Dongle Version Result: {0}.{1}.{2}.{3}", bVer[0], bVer[1], bVer[2], bVer[3]));
                    // A reply of 0.0.0 in the first three bytes is treated as no real version.
                    // Only those three bytes form the version string; the fourth is only logged.
                    if (bVer[0] == 0 && bVer[1] == 0 && bVer[2] == 0) return false;
                    // Bytes 1, 4 and 0 become "1.4.0", a form System.Version can parse later in
                    // OnComparedHeadsetVersion.
                    mDongleVersion = String.Format("{0:D}.{1:D}.{2:D}", bVer[0], bVer[1], bVer[2]);
                    OnUpdateLabelText(label_dgl_curr_ver, Localization.ResourceStr.dongleversion + mDongleVersion, 0);
                    // Turns a met step light gray; for 0A5B the dongle step is step 2, because
                    // step 1 there is the USB-mode switch, so both go gray.
                    labelStep1.ForeColor = Common.lightgray;
                    if (Common.Info.dongle_pid == "0A5B")
                    {
                        labelStep2.ForeColor = Common.lightgray;
                    }
                }
                else
                {
                    ushort ven = Convert.ToUInt16(Common.Info.device_vid, 16);
                    ushort pid = Convert.ToUInt16(Common.Info.device_pid, 16);
                    mDeviceHandle = ActionsCommandsLib.OpenDevice(ven, pid, 0);
                    if (mDeviceHandle == IntPtr.Zero) return false;
                    Byte[] bVer = new byte[4];
                    if (!ActionsCommandsLib.GetVersionEx(mDeviceHandle, bVer, 4)) return false;
                    Common._logger.Info(String.Format("Get Device Version Result: {0}.{1}.{2}.{3}", bVer[0], bVer[1], bVer[2], bVer[3]));
                    if (bVer[0] == 0 && bVer[1] == 0 && bVer[2] == 0) return false;
                    mDeviceVersion = String.Format("{0:D}.{1:D}.{2:D}", bVer[0], bVer[1], bVer[2]);
                    OnUpdateLabelText(label_spk_curr_ver, Localization.ResourceStr.headsetversion + mDeviceVersion, 0);
                    // The headset step is step 3 for 0A5B and step 2 otherwise, matching the
                    // layouts chosen in InitializeControlDatas.
                    if (Common.Info.dongle_pid == "0A5B") labelStep3.ForeColor = Common.lightgray;
                    else labelStep2.ForeColor = Common.lightgray;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the device is reported as not connected.
                Common._logger.Error(ex.Message);
                Console.WriteLine(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Wired-mode comparison of dongle and headset versions against the targets in Common.Info.
        /// It runs on the UI thread through Invoke, because device events and Retry can reach it
        /// from different paths. It sets the request flags and the component counter, then shows
        /// either an enabled Update button or a no-update message.
        /// </summary>
        private void OnComparedHeadsetVersion(string sDgVer, string sHsVer)
        {
            Logger.logExpressionEx<Form_Main>(m => m.OnComparedHeadsetVersion(sDgVer, sHsVer), 1);
            this.Invoke(new Action(() =>
            {
                label_dgl_curr_ver.Visible = true;
                label_dgl_tgt_ver.Visible = true;
                label_spk_curr_ver.Visible = true;
                label_spk_tgt_ver.Visible = true;
                // For 0A5B the step labels and step-3 hint are hidden, and the background switches
                // to a picture without steps.
                if (Common.Info.dongle_pid == "0A5B")
                {
                    labelStep1.Visible = false; labelStep2.Visible = false;
                }

                // System.Version compares numerically per component, so "1.2.9" is older than
                // "1.10.0", where a string comparison would give the opposite. The target strings
                // must parse, or the constructor throws.
                System.Version currDgVer = new System.Version(sDgVer);
                System.Version currHsVer = new System.Version(sHsVer);
                System.Version tgtDgVer = new System.Version(Common.Info.dongle_version);
                System.Version tgtSpkVer = new System.Version(Common.Info.speaker_version);

                // A device newer than the target does not count as needing an update; only a
                // strictly lower version does. Each component found older adds one to the counter,
                // so a dongle and a headset both behind give 2.
                is_dg_req_update = currDgVer < tgtDgVer;
                if (is_dg_req_update) update_compo_counter++;
                OnUpdateLabelText(label_dgl_tgt_ver, Localization.ResourceStr.newver + Common.Info.dongle_version, is_dg_req_update ? 1 : 0);

                is_spk_req_update = currHsVer < tgtSpkVer;
                if (is_spk_req_update) update_compo_counter++;
                OnUpdateLabelText(label_spk_tgt_ver, Localization.ResourceStr.newver + Common.Info.speaker_version, is_spk_req_update ? 1 : 0);

                if (Common.Info.dongle_pid == "0A5B")
                {
                    BackgroundImage = Properties.Resources.Valkyrie_T3_firmware_updater_XBOX;
                    labelStep3.Visible = false;
                }

                // When no component needs an update, the button stays disabled with the text set
                // by InitializeControlDatas, and the user can only close.
                if (is_dg_req_update || is_spk_req_update)
                {
                    labelPromptMessage.Visible = true;
                    labelPromptMessage.Text = Localization.ResourceStr.anupdaterequired;
                    buttonUpdate.Text = Localization.ResourceStr.update;
                    buttonUpdate.BackgroundImage = Properties.Resources.button_update_normal;
                    buttonUpdate.Enabled = true;
                }
                else
                {
                    labelPromptMessage.Visible = true;
                    OnUpdateLabelText(labelPromptMessage, Localization.ResourceStr.noupdaterequiredex, 0);
                }
            }));
        }
        /// <summary>
        /// One pass of wireless detection, run over and over by the polling worker. It walks four
        /// gates in order: dongle version, wireless link with speaker version, speaker charging,
        /// then DSP version. Each gate that passes turns its step light gray; the first gate that
        /// fails ends the pass, and the next pass starts again from the dongle.
        /// </summary>
        private void CheckDongleOrSpeakerConnection()
        {
            // Runs on the worker thread, so label colors are set through Invoke or
            // OnUpdateLabelText.
            ushort ven = Convert.ToUInt16(Common.Info.dongle_vid, 16);
            ushort pid = Convert.ToUInt16(Common.Info.dongle_pid, 16);
            // The handle is opened once and kept across passes; it is opened anew only after the
            // dongle has stopped answering on it.
            if (mDongleHandle == IntPtr.Zero) mDongleHandle = ActionsCommandsLib.OpenDevice(ven, pid, 0);
            if (mDongleHandle == IntPtr.Zero) return;
            Byte[] bVer = new byte[4];
            // A failed read drops the handle so the next pass opens the dongle again, for example
            // after it has been replugged.
            if (!ActionsCommandsLib.GetDongleVersionEx(mDongleHandle, bVer, 4)) { mDongleHandle = IntPtr.Zero; return; }
            if (bVer[0] == 0 && bVer[1] == 0 && bVer[2] == 0) return;
            String sDgVer = String.Format("{0:D}.{1:D}.{2:D}", bVer[0], bVer[1], bVer[2]);
            OnUpdateLabelText(label_dgl_curr_ver, Localization.ResourceStr.dongleversion + sDgVer, 0);
            Invoke(new Action(() => labelStep1.ForeColor = Common.lightgray));
            // Waits 20 ms between successive dongle commands; the same delay appears before each
            // query below.
            ActionsCommandsLib.Delay(20);
            //check if speaker connected
            bool bConnected = false;
            // Both the call and the reported state must succeed; with no wireless link the pass
            // stops after the dongle step.
            if (!ActionsCommandsLib.GetWirelessConnectionStatus(mDongleHandle, ref bConnected) || !bConnected) return;
            Array.Clear(bVer, 0, 4);
            ActionsCommandsLib.Delay(20);
            if (!ActionsCommandsLib.GetVersionEx(mDongleHandle, bVer, 4)) return;
            if (bVer[0] == 0 && bVer[1] == 0 && bVer[2] == 0) return;
            String sSpkVer = String.Format("{0:D}.{1:D}.{2:D}", bVer[0], bVer[1], bVer[2]);
            Invoke(new Action(() => labelStep2.ForeColor = Common.lightgray));
            ActionsCommandsLib.Delay(20);
            // The speaker must report charging before the DSP version is read and before the flow
            // may move on; the same check gates the update start.
            if (!IsSpeakerInCharging()) return;
            Invoke(new Action(() => labelStep3.ForeColor = Common.lightgray));

            Array.Clear(bVer, 0, 4);
            ActionsCommandsLib.Delay(20);
            // The speaker and DSP versions are both read through the dongle handle, using
            // different queries.
            if (!ActionsCommandsLib.GetDSPFWVersionEx(mDongleHandle, bVer, 4)) return;
            if (bVer[0] == 0 && bVer[1] == 0 && bVer[2] == 0) return;
            String sDspVer = String.Format("{0:D}.{1:D}.{2:D}", bVer[0], bVer[1], bVer[2]);
            // The speaker's label shows both parts as "speaker-DSP", for example "2.1.0-1.3.0".
            OnUpdateLabelText(label_spk_curr_ver, Localization.ResourceStr.speakerversion + sSpkVer + "-" + sDspVer, 0);
            // Cleared before the comparison, so the worker loop ends after this pass and no second
            // comparison follows.
            is_checking_conn = false;

            OnCompareVersion(sDgVer, sSpkVer, sDspVer);
        }
        /// <summary>
        /// Wireless-mode counterpart of OnComparedHeadsetVersion, with a third component, the DSP.
        /// It hides the step labels, shifts the lower controls for 0570 once, sets the three
        /// request flags and the counter, and enables Update if anything is older.
        /// </summary>
        private void OnCompareVersion(string sDgVer, string sSpkVer, string sDspVer)
        {
            Logger.logExpressionEx<Form_Main>(m => m.OnCompareVersion(sDgVer, sSpkVer, sDspVer), 1);
            this.Invoke(new Action(() =>
            {
                label_dgl_curr_ver.Visible = true;
                label_dgl_tgt_ver.Visible = true;
                label_spk_curr_ver.Visible = true;
                label_spk_tgt_ver.Visible = true;
                // All three steps are met by now, so they give way to the version labels on a
                // background without steps.
                labelStep1.Visible = false;
                labelStep2.Visible = false;
                labelStep3.Visible = false;
                BackgroundImage = Properties.Resources.Carol_firmware_updater_v0_1;

                if (Common.Info.dongle_pid == "0570" && !is_labels_shifted)
                {
                    // The shift is applied once, so a comparison after a Retry leaves the labels
                    // where the first one put them.
                    is_labels_shifted = true;
                    label_dgl_curr_ver.Location = new Point(label_dgl_curr_ver.Location.X, label_dgl_curr_ver.Location.Y - 30);
                    label_dgl_tgt_ver.Location = new Point(label_dgl_tgt_ver.Location.X, label_dgl_tgt_ver.Location.Y - 30);
                    label_spk_curr_ver.Location = new Point(label_spk_curr_ver.Location.X, label_spk_curr_ver.Location.Y - 30);
                    label_spk_tgt_ver.Location = new Point(label_spk_tgt_ver.Location.X, label_spk_tgt_ver.Location.Y - 30);
                    labelPromptMessage.Location = new Point(labelPromptMessage.Location.X, labelPromptMessage.Location.Y - 60);
                    labelPrompt2.Location = new Point(labelPrompt2.Location.X, labelPrompt2.Location.Y - 60);
                    labelUpdatefw.Location = new Point(labelUpdatefw.Location.X, labelUpdatefw.Location.Y - 60);
                    labelUpdateprogress.Location = new Point(labelUpdateprogress.Location.X, labelUpdateprogress.Location.Y - 60);
                    progressBarupdate.Location = new Point(progressBarupdate.Location.X, progressBarupdate.Location.Y - 60);
                }

                // Each string must be in a form System.Version can parse; the ones read from the
                // device always are, because they come from the "{0}.{1}.{2}" format.
                System.Version currDgVer = new System.Version(sDgVer);
                System.Version currSpkVer = new System.Version(sSpkVer);
                System.Version currDspVer = new System.Version(sDspVer);
                System.Version tgtDgVer = new System.Version(Common.Info.dongle_version);
                System.Version tgtSpkVer = new System.Version(Common.Info.speaker_version);
                System.Version tgtDspVer = new System.Version(Common.Info.dsp_version);

                is_dg_req_update = currDgVer < tgtDgVer;
                if (is_dg_req_update) update_compo_counter++;
                OnUpdateLabelText(label_dgl_tgt_ver, Localization.ResourceStr.newver + Common.Info.dongle_version, is_dg_req_update ? 1 : 0);

                // Speaker and DSP are separate requests and each adds to the counter, so all three
                // behind gives 3, which the progress tick splits into thirds.
                is_spk_req_update = currSpkVer < tgtSpkVer;
                if (is_spk_req_update) update_compo_counter++;
                is_dsp_req_update = currDspVer < tgtDspVer;
                if (is_dsp_req_update) update_compo_counter++;
                // The combined target label is highlighted if either the speaker or the DSP part
                // is behind.
                OnUpdateLabelText(label_spk_tgt_ver, Localization.ResourceStr.newver + Common.Info.speaker_version + "-" + Common.Info.dsp_version, (is_spk_req_update || is_dsp_req_update) ? 1 : 0);

                if (is_dg_req_update || is_spk_req_update || is_dsp_req_update)
                {
                    labelPromptMessage.Visible = true;
                    labelPromptMessage.Text = Localization.ResourceStr.anupdaterequired;
                    buttonUpdate.Text = Localization.ResourceStr.update;
                    buttonUpdate.BackgroundImage = Properties.Resources.button_update_normal;
                    buttonUpdate.Enabled = true;
                }
                else
                {
                    labelPromptMessage.Visible = true;
                    OnUpdateLabelText(labelPromptMessage, Localization.ResourceStr.noupdaterequiredex, 0);
                }
            }));
        }
        /// <summary>
        /// Asks the dongle for the speaker's charging state; a failed query counts as not charging,
        /// and any nonzero status counts as charging. It sleeps 20 ms first, in the same way as the
        /// delays between other commands.
        /// </summary>
        private bool IsSpeakerInCharging()
        {
            byte status = 0;
            Thread.Sleep(20);
            if (!ActionsCommandsLib.GetDeviceChargingStatus(mDongleHandle, ref status)) return false;
            return status != 0;
        }
        /// <summary>
        /// True only if the query succeeds and reports a live wireless link; a failed query counts
        /// as no link.
        /// </summary>
        private bool IsWirelessConnected()
        {
            bool status = false;
            if (!ActionsCommandsLib.GetWirelessConnectionStatus(mDongleHandle, ref status)) return false;
            return status;
        }
        /// <summary>
        /// Acts on the button's current text: "update" starts flashing and "next" closes toward the
        /// congratulation page.
        /// </summary>
        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            if (this.buttonUpdate.Text == Localization.ResourceStr.update)
            {
                // In wireless mode the link and charging are checked again at the moment of the
                // click, because they may have changed since detection; if either is missing, the
                // failure dialog is shown instead.
                if (is_wireless_updating_way)
                {
                    if (!(IsWirelessConnected() && IsSpeakerInCharging()))
                    {
                        OnUpdatingException(); return;
                    }
                }
                labelUpdatefw.Visible = true;
                labelUpdateprogress.Visible = true;
                progressBarupdate.Visible = true;
                OnUpdateLabelText(labelPromptMessage, Localization.ResourceStr.Nounplug, 1);
                OnUpdateLabelText(labelUpdatefw, Localization.ResourceStr.updatefw, 0);
                OnUpdateLabelText(labelUpdateprogress, "0%", 0);
                // Both buttons are disabled for the whole update; Cancel is enabled again only by
                // Retry in OnUpdatingException.
                buttonCancel.Enabled = false;
                buttonCancel.BackgroundImage = Properties.Resources.button_cancel_disabled;
                buttonUpdate.Enabled = false;
                buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;
                // Stops the polling worker if it is still running, so it does not talk to the
                // dongle during flashing.
                if (backgroundWorker_check_connection.IsBusy) backgroundWorker_check_connection.CancelAsync();
                OnStartUpdate();
            }
            else if (this.buttonUpdate.Text == Localization.ResourceStr.next)
            {
                // NextPage tells the caller which page to show after this form closes.
                Common.NextPage = PageIndex.FormCongratulation;
                Close();
            }
        }
        /// <summary>
        /// Starts the first firmware transfer. It initializes the native HID library for the right
        /// device, starts the one-second progress timer, picks the first component and starts the
        /// transfer worker. The later components are started by the result completion handler.
        /// </summary>
        private void OnStartUpdate()
        {
            this.Cursor = Cursors.WaitCursor;
            // Set before any device work, so plug and unplug events from the flashing device are
            // ignored from here on.
            isUpdating = true;
            ushort ven = 0;
            ushort pid = 0;
            // Wireless updates always go through the dongle; in wired mode the dongle is
            // initialized if it needs an update (it is flashed first), otherwise the headset.
            if (is_wireless_updating_way || is_dg_req_update)
            {
                ven = Convert.ToUInt16(Common.Info.dongle_vid, 16);
                pid = Convert.ToUInt16(Common.Info.dongle_pid, 16);
            }
            else
            {
                ven = Convert.ToUInt16(Common.Info.device_vid, 16);
                pid = Convert.ToUInt16(Common.Info.device_pid, 16);
            }
            // A return value of 0 or below is treated as failure; the text in the first mapped
            // view is logged with the result.
            var ret = ActionsCommandsLib.ActHID_IniDev(ven, pid, report_ids, report_nums);
            String str = Marshal.PtrToStringAnsi(m_pMem);
            Common._logger.Info(String.Format("Initialize device for FW update. VID={0:X4}-PID={1:X4}, Result={2}, Msg={3}", ven, pid, ret, str));
            if (ret <= 0)
            {
                Common._logger.Error("Failed to initialize device for FW update.");
                OnUpdatingException();
                return;
            }
            // The timer ticks once per second on the UI thread and reads progress from the second
            // mapped view.
            timer_update_progress.Enabled = true;
            timer_update_progress.Interval = 1000;
            timer_update_progress.Start();

            // Wireless order is DSP first, then speaker, then dongle: the first pending component
            // in that order goes first. Example: DSP and dongle pending gives index 3 now and
            // index 0 later.
            if (is_wireless_updating_way)
            {
                if (is_dsp_req_update)
                    device_index = 3;
                else if (is_spk_req_update && !is_dsp_req_update)
                    device_index = 1;
                else
                    device_index = 0;
            }
            else
            {
                // Wired mode always uses index 0; the transfer worker picks the dongle or headset
                // file from is_dg_req_update.
                device_index = 0;
            }

            if (!backgroundWorker_update_process.IsBusy) backgroundWorker_update_process.RunWorkerAsync();
        }

        private void Form_Main_FormClosing(object sender, FormClosingEventArgs e)
        {
        }
        /// <summary>
        /// Shared failure path. On the UI thread it shows a Retry/Cancel error box; Retry clears
        /// the updating state, enables Cancel and resets the page so detection starts over, while
        /// Cancel closes the form with NextPage set to Close. It can be called from worker threads,
        /// and Invoke makes the dialog run on the UI thread.
        /// </summary>
        private void OnUpdatingException()
        {
            Logger.logExpressionEx<Form_Main>(m => m.OnUpdatingException(), 1);
            this.Invoke(new Action(() =>
            {
                Cursor = Cursors.Default;
                if (MessageBox.Show(Localization.ResourceStr.updatefail, labelHeader.Text, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1) == DialogResult.Retry)
                {
                    isUpdating = false;
                    buttonCancel.Enabled = true;
                    InitializeControlDatas();
                }
                else
                {
                    Common.NextPage = PageIndex.Close;
                    Close();
                }
            }));
        }
        /// <summary>
        /// Runs once the form is visible and its size is final, so text width and button positions
        /// can be computed from it.
        /// </summary>
        private void Form_Main_Shown(object sender, EventArgs e)
        {
            // Default outcome: closing the form by any path that does not set NextPage leads to
            // the Close page.
            Common.NextPage = PageIndex.Close;
            // Header is AutoSize, so its width follows the font. The font shrinks 1 point at a
            // time until the label fits in the form width minus the logo width.
            while (labelHeader.Width > (Width - Common.logowidth))
            {
                labelHeader.Font = new Font(labelHeader.Font.FontFamily, labelHeader.Font.Size - 1);
            }
            // Buttons are anchored to the bottom-right corner, 40 px from the right edge. With a
            // width of 720 and a 90 px button, Update goes to x = 720 - 90 - 40 = 590, and Cancel
            // sits to its left, a gap of wspacebutton away. The taller 0570 layout lifts them a
            // further 20 px.
            if (Common.Info.dongle_pid == "0570")
            {
                buttonUpdate.Location = new Point(Size.Width - buttonUpdate.Width - 40, Size.Height - buttonUpdate.Height - Common.hspacebtnbottom - 20);
                buttonCancel.Location = new Point(buttonUpdate.Location.X - Common.wspacebutton - buttonCancel.Width, buttonUpdate.Location.Y);
            }
            else
            {
                buttonUpdate.Location = new Point(Size.Width - buttonUpdate.Width - 40, Size.Height - buttonUpdate.Height - Common.hspacebtnbottom);
                buttonCancel.Location = new Point(buttonUpdate.Location.X - Common.wspacebutton - buttonCancel.Width, buttonUpdate.Location.Y);
            }
        }
        private void Form_Main_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Moves the borderless form by the mouse offset since the press. Both points come
                // from the same control, so the drag works whether it starts on the form or on the
                // header label.
                this.Left += (e.X - lastPoint.X);
                this.Top += (e.Y - lastPoint.Y);
            }
        }
        /// <summary>
        /// Press position in the client coordinates of the control that received MouseDown.
        /// </summary>
        private Point lastPoint;
        private void Form_Main_MouseDown(object sender, MouseEventArgs e)
        {
            Trace.WriteLine($"MouseDown at: {e.X},{e.Y}.");
            lastPoint = new Point(e.X, e.Y);
        }
        /// <summary>
        /// Shows the clicked image, then closes with NextPage set to Close.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_clicked;
            Common.NextPage = PageIndex.Close;
            Close();
        }
        private void buttonCancel_MouseEnter(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_hover;
        }
        private void buttonCancel_MouseLeave(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
        }
        private void buttonUpdate_MouseEnter(object sender, EventArgs e)
        {
            buttonUpdate.BackgroundImage = Properties.Resources.button_update_hover;
        }
        private void buttonUpdate_MouseLeave(object sender, EventArgs e)
        {
            buttonUpdate.BackgroundImage = Properties.Resources.button_update_normal;
        }
        private void pictureBox_Close_MouseEnter(object sender, EventArgs e)
        {
            pictureBox_Close.BackgroundImage = Properties.Resources.CloseHover;
        }
        private void pictureBox_Close_MouseLeave(object sender, EventArgs e)
        {
            pictureBox_Close.BackgroundImage = Properties.Resources.Close;
        }
        private void pictureBox_Close_Click(object sender, EventArgs e)
        {
            Common.NextPage = PageIndex.Close;
            Close();
        }
        /// <summary>
        /// Sends one firmware file on the worker thread. The file is picked by device_index in
        /// wireless mode, or by is_dg_req_update in wired mode. The native transfer's return value
        /// becomes the result; an exception becomes 0.
        /// </summary>
        private void backgroundWorker_update_process_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // When a speaker update is pending, waits 300 ms before the transfer.
            if (is_spk_req_update) ActionsCommandsLib.Delay(300);

            try
            {
                string sFilePath = string.Empty;
                if (is_wireless_updating_way)
                {
                    if (device_index == 0) sFilePath = Common.Info.dongle_fw_path;
                    else if (device_index == 1) sFilePath = Common.Info.speaker_fw_path;
                    else if (device_index == 3) sFilePath = Common.Info.dsp_fw_path;
                }
                else
                {
                    // Wired mode resets the index to 0; the choice of file depends only on whether
                    // the dongle still needs its update.
                    device_index = 0;
                    if (is_dg_req_update) sFilePath = Common.Info.dongle_fw_path;
                    else sFilePath = Common.Info.speaker_fw_path;
                }
                Common._logger.Info(string.Format("Start transfer FW data... FW path:{0}, device_index:{1:D}", sFilePath, device_index));
                // Blocks until the native transfer finishes; the completion handler treats only a
                // result of 1 as success.
                e.Result = ActionsCommandsLib.ActHID_DownFW(sFilePath, device_index);
                Common._logger.Info(string.Format("transfer finished. Result: {0:D}.", e.Result));
            }
            catch (Exception x)
            {
                // An exception counts the same as a failed transfer.
                e.Result = 0;
                Console.WriteLine(x.Message);
                Common._logger.Error(x.StackTrace);
            }
        }
        /// <summary>
        /// Runs on the UI thread after each transfer. It stops the timer, then starts the read-back
        /// check on success or shows the failure dialog on anything else.
        /// </summary>
        private void backgroundWorker_update_process_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            timer_update_progress.Stop();
            if (Convert.ToInt32(e.Result) == 1)
            {
                if (!backgroundWorker_update_result.IsBusy) backgroundWorker_update_result.RunWorkerAsync();
            }
            else
            {
                OnUpdatingException();
            }
        }
        /// <summary>
        /// Turns the progress text from the native library into the overall percentage for all
        /// queued components, and shows it capped at 99 until the update is done.
        /// </summary>
        private void timer_update_progress_Tick(object sender, EventArgs e)
        {
            // Reads the shared view as an ANSI string each second; only text that starts with a
            // digit is parsed.
            string progress = Marshal.PtrToStringAnsi(m_pDataMem);
            Console.WriteLine("Get update progress: " + progress);
            Common._logger.Info(String.Format("Get update progress: {0}.", progress));
            Regex regex = new Regex(@"^[0-9]");
            int nProgress;
            if (regex.IsMatch(progress))
            {
                // The text is parsed with the invariant culture, so its "." decimal separator
                // reads the same in every locale.
                double percent = double.Parse(progress, System.Globalization.CultureInfo.InvariantCulture);
                // Truncates the fraction: "45.7" gives 45.
                nProgress = (int)percent;

                if (is_wireless_updating_way)
                {
                    // Three components in wireless mode take a third each, in the order DSP,
                    // speaker, dongle. At 60% of the speaker part the bar shows 33 + 20 = 53; at
                    // 60% of the dongle part it shows 66 + 20 = 86.
                    if (update_compo_counter == 3)
                    {
                        if (device_index == 1) nProgress = 33 + (int)(percent / 3);
                        else if (device_index == 0) nProgress = 66 + (int)(percent / 3);
                        else if (device_index == 3) nProgress = (int)(percent / 3);
                    }
                    else if (update_compo_counter == 2)
                    {
                        // With two components, the one that runs second fills the upper half: the
                        // dongle (always last), or the speaker when the dongle is not pending,
                        // since the DSP then runs first. For example, 40% of the second part shows
                        // 50 + 20 = 70.
                        if (is_dg_req_update && device_index == 0) nProgress = 50 + (int)(percent / 2);
                        else if (!is_dg_req_update && device_index == 1) nProgress = 50 + (int)(percent / 2);
                        else nProgress = (int)(percent / 2);
                    }
                }
                else
                {
                    // Wired with two components: the dongle runs first, and its flag is cleared
                    // before the headset runs, so the first half is the dongle and the second half
                    // is the headset. 80% of the headset part shows 90.
                    if (update_compo_counter == 2)
                    {
                        if (is_dg_req_update) nProgress = (int)(percent / 2);
                        else nProgress = 50 + (int)(percent / 2);
                    }
                }

                // BeginInvoke queues the UI update without blocking. The cap keeps 100% for the
                // completion handler to set once the version has been confirmed.
                BeginInvoke(new Action(() =>
                {
                    if (nProgress >= 99) nProgress = 99;
                    progressBarupdate.Value = nProgress;
                    OnUpdateLabelText(labelUpdateprogress, String.Format("{0:D}%", nProgress), 0);
                }));
            }
        }
        /// <summary>
        /// Confirms a transfer by reopening the device and reading back the version of the
        /// component just flashed, until it equals the target. The result is true on a match or
        /// after the dongle-or-headset loop stops waiting, and false after the read-back loop times
        /// out.
        /// </summary>
        private void backgroundWorker_update_result_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Waits 5 seconds before polling, to give the device time to drop off and come back.
            ActionsCommandsLib.Delay(5000);
            Common._logger.Info("Start checking device reconnection result...");
            ushort ven = 0;
            ushort pid = 0;
            // In wired mode the headset is reopened when it was the target; in every other case
            // the dongle is, since wireless updates are read back through it.
            if (!is_wireless_updating_way && (!is_dg_req_update))
            {
                ven = Convert.ToUInt16(Common.Info.device_vid, 16);
                pid = Convert.ToUInt16(Common.Info.device_pid, 16);
            }
            else
            {
                ven = Convert.ToUInt16(Common.Info.dongle_vid, 16);
                pid = Convert.ToUInt16(Common.Info.dongle_pid, 16);
            }
            // The old handle is dropped, because the device has re-enumerated; the handle opened
            // here is the one used for the read-back.
            mDongleHandle = IntPtr.Zero;
            DateTime startOpenTime = DateTime.Now;
            Console.WriteLine(String.Format("Waiting for device reconnection... VID={0:X4}-PID={1:X4}.", ven, pid));
            Common._logger.Info(String.Format("Waiting for device reconnection... VID={0:X4}-PID={1:X4}.", ven, pid));
            // Tries to open the device once per second; after 30 seconds it sets the result to
            // false and leaves the loop, and the read-back loop below keeps trying to open the
            // device on its own timer.
            while (mDongleHandle == IntPtr.Zero)
            {
                ActionsCommandsLib.Delay(1000);
                mDongleHandle = ActionsCommandsLib.OpenDevice(ven, pid, 0);

                TimeSpan ts = DateTime.Now - startOpenTime;
                Console.WriteLine("Waiting time: " + ts.TotalSeconds + " seconds.");
                Common._logger.Info(String.Format("Waiting time: {0:F} seconds.", ts.TotalSeconds));

                if (ts.TotalSeconds > 30)
                {
                    e.Result = false;
                    break;
                }
            }
            Common._logger.Info(String.Format("Result of [Open Device]: {0}", mDongleHandle != IntPtr.Zero));
            DateTime startCheckTime = DateTime.Now;
            // Polls every 300 ms for up to 60 seconds; each pass reopens the device if needed and
            // reads the version for device_index. A pass that does not match the target simply
            // tries again.
            while (true)
            {
                ActionsCommandsLib.Delay(300);
                TimeSpan ts = DateTime.Now - startCheckTime;
                Console.WriteLine("Checking time: " + ts.TotalSeconds + " seconds.");
                Common._logger.Info(String.Format("Checking time: {0:F} seconds.", ts.TotalSeconds));

                // Past 60 seconds the check fails and the completion handler shows the failure
                // dialog.
                if (ts.TotalSeconds > 60)
                {
                    e.Result = false;
                    return;
                }

                if (mDongleHandle == IntPtr.Zero)
                {
                    mDongleHandle = ActionsCommandsLib.OpenDevice(ven, pid, 0);
                    if (mDongleHandle == IntPtr.Zero) continue;
                }

                Byte[] bVer = new byte[4];
                // A reply of four zero bytes means no real version yet and is retried; a version
                // that differs from the target is retried as well, so an older reply that arrives
                // late does not count.
                if (device_index == 3)
                {
                    if (!ActionsCommandsLib.GetDSPFWVersionEx(mDongleHandle, bVer, 4)) continue;
                    if (bVer[0] == 0 && bVer[1] == 0 && bVer[2] == 0 && bVer[3] == 0) continue;
                    String tmpVer = String.Format("{0:D}.{1:D}.{2:D}", bVer[0], bVer[1], bVer[2]);
                    Common._logger.Info(String.Format("Read back version after update: {0}.", tmpVer));
                    System.Version tgtVer = new System.Version(Common.Info.dsp_version);
                    System.Version checkVer = new System.Version(tmpVer);
                    // Equality, not "at least": the read-back must be exactly the target version
                    // of that component.
                    if (tgtVer != checkVer) continue;
                    e.Result = true;
                    break;
                }
                else if (device_index == 1)
                {
                    if (!ActionsCommandsLib.GetVersionEx(mDongleHandle, bVer, 4)) continue;
                    if (bVer[0] == 0 && bVer[1] == 0 && bVer[2] == 0 && bVer[3] == 0) continue;
                    String tmpVer = String.Format("{0:D}.{1:D}.{2:D}", bVer[0], bVer[1], bVer[2]);
                    Common._logger.Info(String.Format("Read back version after update: {0}.", tmpVer));
                    System.Version tgtVer = new System.Version(Common.Info.speaker_version);
                    System.Version checkVer = new System.Version(tmpVer);
                    if (tgtVer != checkVer) continue;
                    e.Result = true;
                    break;
                }
                else if (device_index == 0)
                {
                    bool bRet = false;
                    // For index 0 the query and target follow the same rule as the device choice
                    // above: the dongle version against dongle_version, or in wired mode after a
                    // dongle update the headset version against speaker_version.
                    if (is_wireless_updating_way || is_dg_req_update)
                        bRet = ActionsCommandsLib.GetDongleVersionEx(mDongleHandle, bVer, 4);
                    else
                        bRet = ActionsCommandsLib.GetVersionEx(mDongleHandle, bVer, 4);
                    if (bRet)
                    {
                        if (bVer[0] == 0 && bVer[1] == 0 && bVer[2] == 0 && bVer[3] == 0) continue;
                        String tmpVer = String.Format("{0:D}.{1:D}.{2:D}", bVer[0], bVer[1], bVer[2]);
                        Common._logger.Info(String.Format("Read back version after update: {0}.", tmpVer));
                        System.Version tgtVer;
                        if (is_wireless_updating_way || is_dg_req_update)
                            tgtVer = new System.Version(Common.Info.dongle_version);
                        else
                            tgtVer = new System.Version(Common.Info.speaker_version);
                        System.Version checkVer = new System.Version(tmpVer);
                        if (tgtVer != checkVer) continue;
                        break;
                    }
                }
            }
            // Reached after a break from either loop.
            e.Result = true;
        }
        /// <summary>
        /// Runs on the UI thread after each read-back. On success it clears the finished
        /// component's flag and starts the next pending component in order: DSP, then speaker, then
        /// dongle in wireless mode, or dongle then headset in wired mode. When nothing is left it
        /// closes toward the congratulation page.
        /// </summary>
        private void backgroundWorker_update_result_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            bool bSuccessful = Convert.ToBoolean(e.Result);
            Common._logger.Info(String.Format("Result of [Check Device Reconnection]: {0}", bSuccessful));

            // A failed or timed-out read-back ends the chain in the failure dialog.
            if (!bSuccessful)
            {
                OnUpdatingException();
                return;
            }
            if (device_index == 3)
            {
                is_dsp_req_update = false;
                // After the DSP is flashed, the speaker must still report charging before anything
                // else is sent to it.
                if (!IsSpeakerInCharging())
                {
                    OnUpdatingException();
                    return;
                }
                // Restarts the stopped timer and sets the index before the worker starts, because
                // the worker and the progress mapping read device_index as soon as they run.
                if (is_spk_req_update)
                {
                    Thread.Sleep(20);
                    timer_update_progress.Start();
                    device_index = 1;
                    if (!backgroundWorker_update_process.IsBusy) backgroundWorker_update_process.RunWorkerAsync();
                    return;
                }
                else if (is_dg_req_update)
                {
                    Thread.Sleep(20);
                    timer_update_progress.Start();
                    device_index = 0;
                    if (!backgroundWorker_update_process.IsBusy) backgroundWorker_update_process.RunWorkerAsync();
                    return;
                }
            }
            else if (device_index == 1)
            {
                // The speaker is done; only the dongle can remain, since the DSP always runs
                // first.
                is_spk_req_update = false;
                if (is_dg_req_update)
                {
                    Thread.Sleep(20);
                    timer_update_progress.Start();
                    device_index = 0;
                    if (!backgroundWorker_update_process.IsBusy) backgroundWorker_update_process.RunWorkerAsync();
                    return;
                }
            }
            else if (device_index == 0)
            {
                // Wired mode after the dongle: if the headset is also pending, the bar is set to
                // 50%, the headset is opened and the HID library is initialized on it, and the
                // transfer runs again. With is_dg_req_update now false, the worker picks the
                // headset file.
                if (!is_wireless_updating_way)
                {
                    if (is_dg_req_update)
                    {
                        // Cleared before the second transfer, so the worker, the progress tick and
                        // the read-back all switch to the headset.
                        is_dg_req_update = false;
                        if (is_spk_req_update)
                        {
                            is_spk_req_update = false;
                            // Marks the end of the dongle half while the headset transfer starts;
                            // the tick's second-half mapping continues from here.
                            this.progressBarupdate.Value = 50;
                            OnUpdateLabelText(labelUpdateprogress, "50%", 0);
                            ushort ven = Convert.ToUInt16(Common.Info.device_vid, 16);
                            ushort pid = Convert.ToUInt16(Common.Info.device_pid, 16);
                            // Fails early if the headset cannot be opened after the dongle update.
                            mDeviceHandle = ActionsCommandsLib.OpenDevice(ven, pid, 0);
                            if (mDeviceHandle == IntPtr.Zero)
                            {
                                Common._logger.Error("Open device failed after dongle FW update.");
                                OnUpdatingException();
                                return;
                            }
                            // The library must be initialized again for the headset's VID/PID
                            // before it can send the headset file.
                            var ret = ActionsCommandsLib.ActHID_IniDev(ven, pid, report_ids, report_nums);
                            Console.WriteLine(Marshal.PtrToStringAnsi(m_pMem));
                            if (ret <= 0)
                            {
                                Common._logger.Error("Initialize device failed after dongle FW update.");
                                OnUpdatingException();
                                return;
                            }

                            Thread.Sleep(20);
                            timer_update_progress.Start();
                            device_index = 0;
                            if (!backgroundWorker_update_process.IsBusy) backgroundWorker_update_process.RunWorkerAsync();
                            return;
                        }
                    }
                    else
                    {
                        if (is_spk_req_update) is_spk_req_update = false;
                    }
                    // Wired mode sets 100% only here, after the last read-back, because the timer
                    // caps at 99.
                    this.progressBarupdate.Value = 100;
                    OnUpdateLabelText(labelUpdateprogress, "100%", 0);
                }
                // In wireless mode the dongle is always last, so clearing its flag leaves nothing
                // pending.
                is_dg_req_update = false;
            }
            // Reached when no branch above started another transfer; clearing isUpdating lets
            // device events act again before the form closes.
            if (!is_dg_req_update && !is_spk_req_update && !is_dsp_req_update)
            {
                isUpdating = false;
                this.Cursor = Cursors.Default;
                Common.NextPage = PageIndex.FormCongratulation;
                Close();
            }
        }
        /// <summary>
        /// Strips a leading "V" or "v" from both strings and reports whether the two versions
        /// differ in either direction; "V1.2.0" against "1.2.0" gives false.
        /// </summary>
        private bool IsReadyToUpgrade(string dev_ver, string file_ver)
        {
            if (dev_ver.ToUpper().StartsWith("V")) dev_ver = dev_ver.Substring(1);
            if (file_ver.ToUpper().StartsWith("V")) file_ver = file_ver.Substring(1);
            System.Version currentVer = new System.Version(dev_ver);
            System.Version checkVer = new System.Version(file_ver);
            return !currentVer.Equals(checkVer);
        }
        /// <summary>
        /// Polls the dongle about every 50 ms, plus the delays inside each pass, until
        /// CheckDongleOrSpeakerConnection clears is_checking_conn after a full comparison.
        /// </summary>
        private void backgroundWorker_check_connection_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            while (is_checking_conn)
            {
                ActionsCommandsLib.Delay(50);
                CheckDongleOrSpeakerConnection();
            }
        }
    }
}
