/*
 * Fills a rectangle in proportion to Value within the Minimum–Maximum range, or across the whole
 * width while indeterminate, then draws a one-pixel border. It repaints when a range bound or
 * Value changes, and on resize.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CustomProgressBar
{
    /// <summary>
    /// A flat progress bar: paints Value between Minimum and Maximum in ProgressBarColor, or the
    /// whole bar while IsIndeterminate, inside a ProgressBarBorderColor border.
    /// </summary>
    public class CustomProgressBar : Control
    {
        int minimum;
        int maximum = 100;
        int value;

        public CustomProgressBar()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public int Minimum { get { return minimum; } set { minimum = value; Invalidate(); } }
        public int Maximum { get { return maximum; } set { maximum = value; Invalidate(); } }
        /// <summary>
        /// Clamping happens only here, so narrowing Minimum or Maximum later leaves the stored
        /// value as it was.
        /// </summary>
        public int Value { get { return value; } set { this.value = Math.Max(minimum, Math.Min(maximum, value)); Invalidate(); } }
        public bool IsIndeterminate { get; set; }
        public Color ProgressBarColor { get; set; } = Color.Green;
        public Color ProgressBarBorderColor { get; set; } = Color.Transparent;
        public Font ProgressFont { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The product is taken in long so Width times the span cannot overflow; for example,
            // Width 200, range 0–100 and Value 40 give 200*40/100 = 80 pixels.
            int width = IsIndeterminate ? Width : (int)((long)Width * (value - minimum) / (maximum - minimum));
            using (var brush = new SolidBrush(ProgressBarColor)) e.Graphics.FillRectangle(brush, 0, 0, width, Height);
            using (var pen = new Pen(ProgressBarBorderColor)) e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
        }
    }
}
