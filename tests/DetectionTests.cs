/*
 * Checks how the main window reads device versions and reacts to device events, wired and
 * wireless, by writing device file text through Ui and asserting on labels, step colours and the
 * update button. The App.config targets, as these assertions show them, are 1.0.3 for the dongle,
 * 1.0.5 for the headset or speaker and 1.0.2 for the DSP.
 */
using System.Windows.Forms;
using DraveNor.Localization;
using Ixtelin_Common;
using Xunit;

namespace DraveNor.Tests
{
    public class DetectionTests
    {
        [Fact]
        public void Wired_older_dongle_and_headset_show_both_versions_and_enable_update()
        {
            // Dongle 1.0.1 and headset 1.0.2 are both below their targets 1.0.3 and 1.0.5, so the
            // page asks for an update.
            Ui.Setup(Ui.OlderWired, Ui.Wired);
            using (var form = Ui.Open())
            {
                Assert.Equal(ResourceStr.dongleversion + "1.0.1", Ui.Find<Label>(form, "label_dgl_curr_ver").Text);
                Assert.Equal(ResourceStr.headsetversion + "1.0.2", Ui.Find<Label>(form, "label_spk_curr_ver").Text);
                Assert.Equal(ResourceStr.newver + "1.0.3", Ui.Find<Label>(form, "label_dgl_tgt_ver").Text);
                Assert.Equal(ResourceStr.newver + "1.0.5", Ui.Find<Label>(form, "label_spk_tgt_ver").Text);
                Assert.True(Ui.Find<Label>(form, "label_spk_tgt_ver").Visible);
                Assert.Equal(ResourceStr.anupdaterequired, Ui.Find<Label>(form, "labelPromptMessage").Text);
                var update = Ui.Find<Button>(form, "buttonUpdate");
                Assert.True(update.Enabled);
                Assert.Equal(ResourceStr.update, update.Text);
            }
        }

        [Fact]
        public void Wired_newer_dongle_and_equal_headset_need_no_update()
        {
            // A dongle above its target (1.0.4 against 1.0.3) and a headset equal to its target
            // count as current; only older versions call for an update.
            Ui.Setup("10D6 0A60 1.0.4\n10D6 0A61 1.0.5\n", Ui.Wired);
            using (var form = Ui.Open())
            {
                Assert.Equal(ResourceStr.noupdaterequiredex, Ui.Find<Label>(form, "labelPromptMessage").Text);
                Assert.True(Ui.Find<Label>(form, "labelPromptMessage").Visible);
                Assert.False(Ui.Find<Button>(form, "buttonUpdate").Enabled);
            }
        }

        [Fact]
        public void Wired_missing_headset_keeps_its_step_lit_and_compares_nothing()
        {
            Ui.Setup("10D6 0A60 1.0.1\n", Ui.Wired);
            using (var form = Ui.Open())
            {
                // A done step turns light gray and the next pending one is lit green: the dongle
                // step is done, the headset step waits.
                Assert.Equal(Common.lightgray, Ui.Find<Label>(form, "labelStep1").ForeColor);
                Assert.Equal(Common.greendarktheme, Ui.Find<Label>(form, "labelStep2").ForeColor);
                Assert.False(Ui.Find<Label>(form, "label_dgl_tgt_ver").Visible);
                Assert.False(Ui.Find<Button>(form, "buttonUpdate").Enabled);
            }
        }

        [Fact]
        public void Wireless_poll_reads_through_the_dongle_waits_for_charging_then_compares_all_three()
        {
            // The wireless product is read from one line; here it ends in 0, and the window keeps
            // step 3 lit and UPDATE disabled until the line plugged below, ending in 1 1, replaces
            // it.
            Ui.Setup("10D6 0570 1.0.1 1.0.2 1.0.1 1 0\n");
            using (var form = Ui.Open())
            {
                Assert.True(Ui.WaitFor(() => Ui.Find<Label>(form, "labelStep2").ForeColor == Common.lightgray));
                Ui.Pump(300);
                Assert.Equal(Common.greendarktheme, Ui.Find<Label>(form, "labelStep3").ForeColor);
                var update = Ui.Find<Button>(form, "buttonUpdate");
                Assert.False(update.Enabled);

                Ui.Plug(Ui.OlderSpeaker);
                Assert.True(Ui.WaitFor(() => update.Enabled));
                Assert.Equal(ResourceStr.dongleversion + "1.0.1", Ui.Find<Label>(form, "label_dgl_curr_ver").Text);
                // The speaker label joins the speaker and DSP versions with a hyphen: 1.0.2-1.0.1
                // now, 1.0.5-1.0.2 as the target.
                Assert.Equal(ResourceStr.speakerversion + "1.0.2-1.0.1", Ui.Find<Label>(form, "label_spk_curr_ver").Text);
                Assert.Equal(ResourceStr.newver + "1.0.5-1.0.2", Ui.Find<Label>(form, "label_spk_tgt_ver").Text);
                Assert.False(Ui.Find<Label>(form, "labelStep3").Visible);
            }
        }

        [Fact]
        public void Wireless_older_dsp_alone_asks_for_an_update()
        {
            // Dongle 1.0.3 and speaker 1.0.5 equal their targets, but DSP 1.0.1 is below 1.0.2, so
            // the dongle's target stays gray while the speaker label, which carries the DSP, turns
            // green.
            Ui.Setup("10D6 0570 1.0.3 1.0.5 1.0.1 1 1\n");
            using (var form = Ui.Open())
            {
                Assert.True(Ui.WaitFor(() => Ui.Find<Button>(form, "buttonUpdate").Enabled));
                Assert.Equal(Common.lightgray, Ui.Find<Label>(form, "label_dgl_tgt_ver").ForeColor);
                Assert.Equal(Common.greendarktheme, Ui.Find<Label>(form, "label_spk_tgt_ver").ForeColor);
            }
        }

        [Fact]
        public void Arrival_of_the_headset_compares_and_its_removal_resets_the_page()
        {
            Ui.Setup("10D6 0A60 1.0.1\n", Ui.Wired);
            using (var form = Ui.Open())
            {
                var update = Ui.Find<Button>(form, "buttonUpdate");
                Ui.Plug(Ui.OlderWired);
                // DeviceChange dispatches straight into the window's handler, so the comparison is
                // done before it returns and needs no waiting.
                Ui.DeviceChange(form, "10D6", "0A61", true);
                Assert.True(update.Enabled);

                Ui.Plug("10D6 0A60 1.0.1\n");
                // Removing the headset takes the page back to its waiting state, with only the
                // dongle still listed.
                Ui.DeviceChange(form, "10D6", "0A61", false);
                Assert.False(update.Enabled);
                Assert.False(Ui.Find<Label>(form, "label_dgl_tgt_ver").Visible);
                Assert.Equal(Common.greendarktheme, Ui.Find<Label>(form, "labelStep2").ForeColor);
            }
        }

        [Fact]
        public void Events_of_unregistered_devices_are_ignored()
        {
            Ui.Setup("10D6 0A60 1.0.1\n", Ui.Wired);
            using (var form = Ui.Open())
            {
                Ui.Plug(Ui.OlderWired);
                // Neither event matches a registered pair, because the PID 0A62 and the VID 046D
                // differ, so no comparison runs even though the file now lists an older headset.
                Ui.DeviceChange(form, "10D6", "0A62", true);
                Ui.DeviceChange(form, "046D", "0A61", true);
                Assert.False(Ui.Find<Button>(form, "buttonUpdate").Enabled);
            }
        }
    }
}
