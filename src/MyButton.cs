using System.Windows.Forms;

namespace CustomerFirmwareUpdater
{
    /// <summary>
    /// A flat image button that can hide its focus rectangle.
    /// </summary>
    public class MyButton : Button
    {
        public bool EnabledSet
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        public bool ShowFocusRect { get; set; } = true;

        protected override bool ShowFocusCues
        {
            get { return ShowFocusRect && base.ShowFocusCues; }
        }
    }
}
