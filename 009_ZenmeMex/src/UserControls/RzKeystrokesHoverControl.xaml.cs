/*
 * Hover label whose HoverText reads and writes the txt element's Text directly, so no separate
 * field keeps the value.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// Interaction logic for RzKeystrokesHoverControl.xaml
    /// </summary>
    public partial class RzKeystrokesHoverControl : UserControl
    {
        public RzKeystrokesHoverControl() : base() { InitializeComponent(); }

        #region Properties

        [System.ComponentModel.Browsable(true)]
        public string HoverText { get { return this.txt.Text; } set { this.txt.Text = value; } }

        #endregion
    }
}
