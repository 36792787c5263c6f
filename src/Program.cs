/*
 * Entry point: runs the main window on an STA thread and, once it closes, shows a congratulation
 * box if the window set Common.NextPage to FormCongratulation.
 */
using System;
using System.Windows.Forms;
using Ixtelin_Common;

namespace DraveNor
{
    public static class Program
    {
        /// <summary>
        /// Runs the updater window; after a successful update the congratulation page follows.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form_Main());
            if (Common.NextPage == PageIndex.FormCongratulation)
            {
                // The title is a format string filled with the product name in capitals.
                MessageBox.Show(Localization.ResourceStr.congratulation, String.Format(Localization.ResourceStr.Title, Common.Info.product_name.ToUpper()),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
