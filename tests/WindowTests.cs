/*
 * Checks the form's own window handling by feeding raw mouse messages through Ui.Mouse: dragging
 * the form and its header, the close box's hover image and click, and the cancel button. The log
 * test remembers the file's length before opening the form. It then reads back only what was
 * appended and looks for the version, call and click entries.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ixtelin_Common;
using Xunit;

namespace DraveNor.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// These are the standard Windows mouse message codes passed to Ui.Mouse.
        /// </summary>
        const int WM_MOUSEMOVE = 0x0200, WM_LBUTTONDOWN = 0x0201, WM_LBUTTONUP = 0x0202;
        const int WM_MOUSE_ENTER = 0x0401, WM_MOUSELEAVE = 0x02A3; // the enter message is Mono's own

        [Fact]
        public void Form_and_header_drag_with_the_left_button_and_the_close_box_closes()
        {
            // An empty device listing is enough here, since only the window behaviour is checked.
            Ui.Setup("", Ui.Wired);
            var form = Ui.Open();
            var start = form.Location;
            Ui.Mouse(form, WM_LBUTTONDOWN, 10, 10, true);
            Ui.Mouse(form, WM_MOUSEMOVE, 30, 25, true);
            // Pressing at (10,10) and moving to (30,25) with the button held moves the form by the
            // same offset, (20,15).
            Assert.Equal(new Point(start.X + 20, start.Y + 15), form.Location);
            Ui.Mouse(form, WM_MOUSEMOVE, 50, 50, false);
            // With the last argument false, the move leaves the form where the drag put it.
            Assert.Equal(new Point(start.X + 20, start.Y + 15), form.Location);

            var header = Ui.Find<Label>(form, "labelHeader");
            Ui.Mouse(header, WM_LBUTTONDOWN, 5, 5, true);
            Ui.Mouse(header, WM_MOUSEMOVE, 15, 5, true);
            // Dragging the header label also moves the whole form, adding 10 more to X.
            Assert.Equal(new Point(start.X + 30, start.Y + 15), form.Location);

            var close = Ui.Find<PictureBox>(form, "pictureBox_Close");
            Ui.Mouse(close, WM_MOUSE_ENTER, 5, 5, false);
            // Hovering swaps the close box background for one whose corner pixel is red, and
            // leaving restores black.
            Assert.Equal(Color.FromArgb(196, 43, 28), ((Bitmap)close.BackgroundImage).GetPixel(1, 1));
            Ui.Mouse(close, WM_MOUSELEAVE, 5, 5, false);
            Assert.Equal(Color.FromArgb(0, 0, 0), ((Bitmap)close.BackgroundImage).GetPixel(1, 1));
            Ui.Mouse(close, WM_LBUTTONDOWN, 5, 5, true);
            Ui.Mouse(close, WM_LBUTTONUP, 5, 5, false);
            // A press and release on the close box closes the form and leaves NextPage set to
            // Close.
            Assert.True(form.IsDisposed);
            Assert.Equal(PageIndex.Close, Common.NextPage);
        }

        [Fact]
        public void Cancel_closes_and_the_steps_clicks_and_logged_calls_with_their_arguments_reach_the_log_file()
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", "DraveNor.log");
            // The length is 0 when no log exists yet, so everything in the file then counts as
            // new.
            long before = File.Exists(log) ? new FileInfo(log).Length : 0;
            Ui.Setup(Ui.OlderWired, Ui.Wired);
            var form = Ui.Open();
            var cancel = Ui.Find<Button>(form, "buttonCancel");
            Ui.Mouse(cancel, WM_MOUSE_ENTER, 5, 5, false);
            Assert.Equal(Color.FromArgb(224, 224, 224), ((Bitmap)cancel.BackgroundImage).GetPixel(1, 1));
            cancel.PerformClick();
            Assert.True(form.IsDisposed);
            Assert.Equal(PageIndex.Close, Common.NextPage);

            // The flush makes the entries just logged reach the file before it is read.
            NLog.LogManager.Flush();
            string added;
            // FileShare.ReadWrite lets the file be opened while the logger may still hold it for
            // writing.
            using (var stream = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                // Skipping to the old length keeps entries from earlier runs out of the checks
                // below.
                stream.Seek(before, SeekOrigin.Begin);
                added = reader.ReadToEnd();
            }
            Assert.Contains("Get Dongle Version Result: 1.0.1.0", added);
            Assert.Contains("Form_Main.OnComparedHeadsetVersion(sDgVer=1.0.1, sHsVer=1.0.2)", added);
            Assert.Contains("Click: buttonCancel \"CANCEL\"", added);
        }
    }
}
