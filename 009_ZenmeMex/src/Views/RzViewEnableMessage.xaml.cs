/*
 * Shows the message that asks the user to enable data tracking. After SetReferenceView has given
 * it a host, Show localizes the texts, marks the host busy and animates in. Enable stores the
 * setting in the registry, tells the configurator and updates the host's shortcut; both buttons
 * then hide the view, which clears the busy state.
 */
using System.Windows;
using System.Windows.Controls;
using Ixtelin.DataTracking.Common;
using Ixtelin.Stats.IPCManager;
using Ixtelin.Wpf.Localization;

namespace ZenmeMex.Views
{
    /// <summary>
    /// First-run message shown while data tracking is off; "Enable" turns it on.
    /// </summary>
    public partial class RzViewEnableMessage : UserControl, IRzSettings
    {
        private IRzViewHost _Host;

        public RzViewEnableMessage()
        {
            InitializeComponent();
        }

        #region IRzSettings

        /// <summary>
        /// Without a host nothing is shown, so the view can't leave a busy state that nothing would
        /// clear.
        /// </summary>
        public void Show()
        {
            if (_Host == null)
            {
                return;
            }

            UpdateLanguage();

            _Host.SetBusy(true);
            RzViewHelper.AnimateActivateView(this);
        }

        public void Hide()
        {
            if (_Host == null)
            {
                return;
            }

            _Host.SetBusy(false);
            RzViewHelper.AnimateDeactivateView(this);
        }

        public void SetReferenceView(IRzView view, IRzViewHost host)
        {
            _Host = host;
        }

        public void UpdateLanguage()
        {
            txtTitle.Text = LocalizationManager.ResourceManager.GetString("ENABLE_INTRO_TITLE_text");
            txtMessage.Text = LocalizationManager.ResourceManager.GetString("ENABLE_INTRO_MESSAGE_text");
            txtTip.Text = LocalizationManager.ResourceManager.GetString("ENABLE_INTRO_TIP_text");
            btnEnable.Content = LocalizationManager.ResourceManager.GetString("ENABLE");
            btnClose.Content = LocalizationManager.ResourceManager.GetString("HIDE");
        }

        #endregion

        #region Event handlers

        private void btnEnable_Click(object sender, RoutedEventArgs e)
        {
            // The flag is written as the string "1", the same form SetDataTracking in the settings
            // view writes.
            RegistryManager.WriteAnalyticsSettings(RegistryDefinitions.ENABLEDVALUE, "1");
            RzConfiguratorMessenger.ZenmeMexEnableTracking(true);
            // The shortcut state comes from reading the setting back rather than from a constant,
            // so it follows what was really stored: if tracking reads as enabled, the argument is
            // false.
            _Host.EnableSettingShortcut(!AnalyticsSettings.IsAnalyticsEnabled());
            Hide();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing only hides the view. Tracking stays off and the registry is not touched.
            Hide();
        }

        #endregion
    }
}
