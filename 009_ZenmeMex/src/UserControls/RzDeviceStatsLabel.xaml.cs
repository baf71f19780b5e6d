using System.Windows.Controls;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// One line of a device's stats in the all-devices list: the stat's name and its value.
    /// </summary>
    public partial class RzDeviceStatsLabel : UserControl
    {
        public RzDeviceStatsLabel()
        {
            InitializeComponent();
        }

        public string RzStatName
        {
            get { return txtStatName.Text; }
            set { txtStatName.Text = value; }
        }

        /// <summary>
        /// Holds only the shown text; callers format numbers and units before setting it.
        /// </summary>
        public string RzStatValue
        {
            get { return txtStatValue.Text; }
            set { txtStatValue.Text = value; }
        }
    }
}
