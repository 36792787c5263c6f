/*
 * Runs the firmware update flow end to end through the Ui helpers. Each test seeds a simulated
 * device listing with Ui.Setup, optionally with a configuration callback. Then it either runs the
 * whole program with an updater that records progress samples, or opens the form and clicks its
 * buttons itself. Results are judged by the returned message text, Common.NextPage, the listing
 * read back through Ui.Devices and the bands the recorded progress values fall into. Failure tests
 * call Ui.Answer before the click and later read the shown message through the function it
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DraveNor.Localization;
using Ixtelin_Common;
using Xunit;

namespace DraveNor.Tests
{
    public class UpdateTests
    {
        [Fact]
        public void Wired_update_flashes_the_dongle_then_the_headset_in_two_halves_in_any_locale_then_congratulates()
        {
            // The thread culture is saved here and restored in finally, so later tests on this
            // thread do not keep the German settings even when an assertion fails.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE"); // "," separates decimals here
            try
            {
                Ui.Setup(Ui.OlderWired, Ui.Wired);
                var samples = new List<(int value, double own)>();
                // RunProgram returns the text of the final message, and the updater fills samples
                // with each progress value it reports.
                Assert.Equal(ResourceStr.congratulation, Ui.RunProgram(Ui.Updater(samples)));
                Assert.Equal(PageIndex.FormCongratulation, Common.NextPage);
                Assert.Equal("10D6 0A60 1.0.3\n10D6 0A61 1.0.5\n", Ui.Devices());
                // The run must end at a full bar, 100, not just stop after the last device.
                Assert.Equal(100, samples.Last().value);
                // Two flashed devices split the bar into bands starting at 0 and 50.
                Ui.AssertBands(samples, 0, 50);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Wired_update_flashes_only_the_older_headset_over_the_whole_bar()
        {
            Ui.Setup("10D6 0A60 1.0.3\n10D6 0A61 1.0.2\n", Ui.Wired);
            var samples = new List<(int value, double own)>();
            Assert.Equal(ResourceStr.congratulation, Ui.RunProgram(Ui.Updater(samples)));
            Assert.Equal("10D6 0A60 1.0.3\n10D6 0A61 1.0.5\n", Ui.Devices());
            // Only the second line moves, from 1.0.2 to 1.0.5, while the first is already 1.0.3,
            // so a single band starting at 0 covers the whole bar.
            Ui.AssertBands(samples, 0);
        }

        [Fact]
        public void Wireless_update_flashes_the_dsp_then_the_speaker_then_the_dongle_in_three_bands()
        {
            Ui.Setup(Ui.OlderSpeaker);
            var samples = new List<(int value, double own)>();
            Assert.Equal(ResourceStr.congratulation, Ui.RunProgram(Ui.Updater(samples)));
            Assert.Equal("10D6 0570 1.0.3 1.0.5 1.0.2 1 1\n", Ui.Devices());
            // Three flashes share the bar as 0, 33 and 66, which is 100 split three ways with the
            // remainder dropped.
            Ui.AssertBands(samples, 0, 33, 66);
        }

        [Fact]
        public void Wireless_update_of_the_dsp_and_the_speaker_gives_the_speaker_the_second_half()
        {
            Ui.Setup("10D6 0570 1.0.3 1.0.2 1.0.1 1 1\n");
            var samples = new List<(int value, double own)>();
            Assert.Equal(ResourceStr.congratulation, Ui.RunProgram(Ui.Updater(samples)));
            Assert.Equal("10D6 0570 1.0.3 1.0.5 1.0.2 1 1\n", Ui.Devices());
            // Only the fourth and fifth fields change here, from 1.0.2 to 1.0.5 and from 1.0.1 to
            // 1.0.2, so two bands at 0 and 50 are expected.
            Ui.AssertBands(samples, 0, 50);
        }

        [Fact]
        public void Missing_firmware_image_fails_the_flash_and_cancel_closes_without_congratulation()
        {
            Ui.Setup(Ui.OlderWired, info =>
            {
                Ui.Wired(info);
                // The image path is pointed at a file that does not exist, so the flash step has
                // nothing to write.
                info.dongle_fw_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "firmware", "missing.bin");
            });
            var form = Ui.Open();
            var message = Ui.Answer("Cancel");
            Ui.Find<Button>(form, "buttonUpdate").PerformClick();
            // Closing is awaited with WaitFor rather than checked straight after the click.
            Assert.True(Ui.WaitFor(() => form.IsDisposed));
            Assert.Equal(ResourceStr.updatefail, message());
            Assert.Equal(PageIndex.Close, Common.NextPage);
            // The failed run must leave every version in the listing as it was.
            Assert.Equal(Ui.OlderWired, Ui.Devices());
        }

        [Fact]
        public void Dongle_unplugged_at_update_fails_and_retry_resets_the_page_and_detects_again()
        {
            Ui.Setup(Ui.OlderWired, Ui.Wired);
            using (var form = Ui.Open())
            {
                var update = Ui.Find<Button>(form, "buttonUpdate");
                // The listing is replaced by the second line alone before the click, so only the
                // line with 0A60 is gone when the update starts.
                Ui.Plug("10D6 0A61 1.0.2\n");
                var message = Ui.Answer("Retry");
                update.PerformClick();
                Assert.Equal(ResourceStr.updatefail, message());
                Assert.False(form.IsDisposed);
                // After Retry the page returns to its first step: the step label is recoloured,
                // the bar is hidden and only Cancel stays usable.
                Assert.Equal(Common.greendarktheme, Ui.Find<Label>(form, "labelStep1").ForeColor);
                Assert.False(Ui.Find<Control>(form, "progressBarupdate").Visible);
                Assert.True(Ui.Find<Button>(form, "buttonCancel").Enabled);
                Assert.False(update.Enabled);

                Ui.Plug(Ui.OlderWired);
                // Re-plugging the full listing is not enough on its own; the button comes back
                // only after a device-change notice for 10D6/0A60 arrives.
                Ui.DeviceChange(form, "10D6", "0A60", true);
                Assert.True(update.Enabled);
            }
        }

        [Fact]
        public void Wireless_update_needs_a_charging_speaker_and_after_retry_the_labels_stay_in_place()
        {
            Ui.Setup(Ui.OlderSpeaker);
            using (var form = Ui.Open())
            {
                var update = Ui.Find<Button>(form, "buttonUpdate");
                Assert.True(Ui.WaitFor(() => update.Enabled));
                var names = new[] { "label_dgl_curr_ver", "label_dgl_tgt_ver", "label_spk_curr_ver", "label_spk_tgt_ver",
                    "labelPromptMessage", "labelPrompt2", "labelUpdatefw", "labelUpdateprogress", "progressBarupdate" };
                // Positions are taken before the failure so the test can prove the retry moved
                // none of these controls.
                var placed = names.Select(name => form.Controls[name].Location).ToList();

                Ui.Plug("10D6 0570 1.0.1 1.0.2 1.0.1 1 0\n");
                var message = Ui.Answer("Retry");
                update.PerformClick();
                Assert.Equal(ResourceStr.updatefail, message());
                // The refused update flashed nothing, so the listing is left exactly as plugged.
                Assert.Equal("10D6 0570 1.0.1 1.0.2 1.0.1 1 0\n", Ui.Devices());

                Ui.Plug(Ui.OlderSpeaker);
                Assert.True(Ui.WaitFor(() => update.Enabled));
                Assert.Equal(placed, names.Select(name => form.Controls[name].Location).ToList());
            }
        }

        [Fact]
        public void Speaker_that_stops_charging_during_the_dsp_flash_fails_the_update_after_it()
        {
            Ui.Setup("10D6 0570 1.0.3 1.0.5 1.0.1 1 1\n");
            var form = Ui.Open();
            var update = Ui.Find<Button>(form, "buttonUpdate");
            Assert.True(Ui.WaitFor(() => update.Enabled));
            var message = Ui.Answer("Cancel");
            update.PerformClick();
            // This wait ends once the third field moves from 1.0.1 to 1.0.2, and only then is the
            // last field dropped.
            Assert.True(Ui.WaitFor(() => Ui.Devices() == "10D6 0570 1.0.3 1.0.5 1.0.2 1 1\n"));
            // This listing differs from the one waited on above only in its last field, which goes
            // from 1 to 0.
            Ui.Plug("10D6 0570 1.0.3 1.0.5 1.0.2 1 0\n");
            // The failure surfaces after the earlier flash, so this wait gets a longer limit of
            // 15.
            Assert.True(Ui.WaitFor(() => form.IsDisposed, 15));
            Assert.Equal(ResourceStr.updatefail, message());
            Assert.Equal(PageIndex.Close, Common.NextPage);
        }
    }
}
