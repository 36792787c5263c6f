/*
 * Checks the window's opening layout for each kind of product: title and header text, header font
 * fitting, window size, step texts and visibility, and where UPDATE and CANCEL sit. Wireless opens
 * 750 pixels tall with three steps; wired opens 600 tall with two or three steps, chosen by the
 * dongle PID.
 */
using System.Drawing;
using System.Windows.Forms;
using DraveNor.Localization;
using Ixtelin_Common;
using Xunit;

namespace DraveNor.Tests
{
    public class StartTests
    {
        [Fact]
        public void Wireless_speaker_opens_tall_with_three_steps_a_dummy_title_a_fitted_header_and_placed_buttons()
        {
            Ui.Setup("10D6 0570 1.0.1 1.0.2 1.0.1 0 0\n", info =>
            {
                info.is_dummy = true;
                info.product_name = "Ixtelin Turret Wireless Speaker Limited Anniversary Edition";
            });
            using (var form = Ui.Open())
            {
                Assert.Equal("IXTELIN TURRET WIRELESS SPEAKER LIMITED ANNIVERSARY EDITION FIRMWARE UPDATER", form.Text);
                var header = Ui.Find<Label>(form, "labelHeader");
                // A dummy product adds (DUMMY) to the header only, not to the window title.
                Assert.Equal(form.Text + " (DUMMY)", header.Text);
                // This long name must shrink the header font below 12 points so it fits beside the
                // width kept for the close box.
                Assert.True(header.Font.Size < 12F);
                Assert.True(header.Width <= form.Width - Common.logowidth);
                Assert.Equal(new Size(720, 750), form.Size);
                Assert.Equal(ResourceStr.connectdongletoport, Ui.Find<Label>(form, "labelStep1").Text);
                Assert.Equal(ResourceStr.turnonthespeaker, Ui.Find<Label>(form, "labelStep2").Text);
                Assert.Equal(ResourceStr.connectthespeaker, Ui.Find<Label>(form, "labelStep3").Text);
                Assert.True(Ui.Find<Label>(form, "labelStep3").Visible);
                var update = Ui.Find<Button>(form, "buttonUpdate");
                var cancel = Ui.Find<Button>(form, "buttonCancel");
                // The tall layout puts UPDATE 40 pixels in from the right and 20 above the common
                // bottom spacing: top = 750 - height - 25 - 20.
                Assert.Equal(new Point(720 - update.Width - 40, 750 - update.Height - Common.hspacebtnbottom - 20), update.Location);
                // CANCEL sits level with UPDATE, 23 pixels to its left.
                Assert.Equal(new Point(update.Left - Common.wspacebutton - cancel.Width, update.Top), cancel.Location);
                Assert.Equal(ResourceStr.next, update.Text);
                Assert.False(update.Enabled);

                // Linking the speaker ends the poll, so no scan outlives the window.
                Ui.Plug("10D6 0570 1.0.1 1.0.2 1.0.1 1 1\n");
                Assert.True(Ui.WaitFor(() => update.Enabled));
            }
        }

        [Theory]
        [InlineData("0A5B", new[] { "switchtousbmode", "connectdongletoport", "connectheadset" })]
        [InlineData("0A60", new[] { "connectdongletoport", "connectheadset" })]
        public void Wired_products_open_short_with_their_steps(string dongle_pid, string[] steps)
        {
            Ui.Setup("", info => { Ui.Wired(info); info.dongle_pid = dongle_pid; });
            using (var form = Ui.Open())
            {
                Assert.Equal(new Size(720, 600), form.Size);
                for (int i = 0; i < 3; i++)
                {
                    var step = Ui.Find<Label>(form, "labelStep" + (i + 1));
                    Assert.Equal(i < steps.Length, step.Visible);
                    // Step texts are looked up by resource name, so each name in the data must
                    // exist in ResourceStr.
                    if (i < steps.Length) Assert.Equal(ResourceStr.ResourceManager.GetString(steps[i]), step.Text);
                }
                var update = Ui.Find<Button>(form, "buttonUpdate");
                // The short layout has no extra 20-pixel lift: top = 600 - height - 25.
                Assert.Equal(600 - update.Height - Common.hspacebtnbottom, update.Top);
            }
        }
    }
}
