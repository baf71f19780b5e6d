/*
 * The settings view. Show copies the current tracking flag, the current units and each account's
 * state onto the toggle buttons and the connection controls. Each button pair is kept as exact
 * opposites. Clicks write the choice to the registry, tell the configurator and update the host or
 * its manager. Account clicks toggle a share between connected and disconnected through the host's
 * sharing manager. SetReferenceView must give it a host before Show or Hide do anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixtelin.DataTracking.Common;
using Ixtelin.Sharing.UI;
using Ixtelin.Sharing.UI.Wpf;
using Ixtelin.Stats.IPCManager;
using Ixtelin.Wpf.Localization;
using ZenmeMex.UserControls;

namespace ZenmeMex.Views
{
    /// <summary>
    /// App settings: data tracking on or off, metric or imperial units (both kept in Synapse's analytics
    /// registry key), and the social network accounts.
    /// </summary>
    public partial class RzViewSettings : UserControl, IRzSettings
    {
        private IRzViewHost _Host;

        public RzViewSettings()
        {
            InitializeComponent();
        }

        #region IRzSettings

        public void Show()
        {
            if (_Host == null)
            {
                return;
            }

            // The account states are refreshed on every Show, so changes made while the view was
            // hidden appear when it opens.
            UpdateConnections();
            btnDataTrackingOn.IsChecked = AnalyticsSettings.IsAnalyticsEnabled();
            // .Value can't throw here, because IsChecked was set to a non-null bool on the line
            // above. For example, with analytics enabled, On is true and Off becomes false.
            btnDataTrackingOff.IsChecked = !btnDataTrackingOn.IsChecked.Value;
            // The units come from the host's manager, not from the registry, while the tracking
            // flag above comes from the analytics settings.
            btnUnitMetric.IsChecked = _Host.TheManager.IsMetric;
            btnUnitImperial.IsChecked = !btnUnitMetric.IsChecked.Value;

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
            txtTitle.Text = LocalizationManager.ResourceManager.GetString("SETTINGS");
            tabGeneral.Header = LocalizationManager.ResourceManager.GetString("GENERAL");
            tabAccounts.Header = LocalizationManager.ResourceManager.GetString("ACCOUNTS");
            txtDataTracking.Text = LocalizationManager.ResourceManager.GetString("DATA_TRACKING");
            btnDataTrackingOn.Content = LocalizationManager.ResourceManager.GetString("ON");
            btnDataTrackingOff.Content = LocalizationManager.ResourceManager.GetString("OFF");
            txtUnits.Text = LocalizationManager.ResourceManager.GetString("UNITS");
            btnUnitMetric.Content = LocalizationManager.ResourceManager.GetString("METRIC");
            btnUnitImperial.Content = LocalizationManager.ResourceManager.GetString("IMPERIAL");
            btnClose.Content = LocalizationManager.ResourceManager.GetString("HIDE");

            rzConnectionTwitter.UpdateLanguage();
            rzConnectionSinaWeibo.UpdateLanguage();
            rzConnectionTencentWeibo.UpdateLanguage();
        }

        #endregion

        #region Accounts

        /// <summary>
        /// Shows each account's state; a network without a client shows as disconnected.
        /// </summary>
        private void UpdateConnections()
        {
            // The three controls are handled the same way, and each one asks the manager for its
            // own ShareType.
            foreach (RzConnectionControl connection in new RzConnectionControl[] { rzConnectionTwitter, rzConnectionSinaWeibo, rzConnectionTencentWeibo })
            {
                // With no sharing manager, or no share for a type, that control shows
                // Disconnected.
                RzShareBase share = (_Host.SharingManager != null) ? _Host.SharingManager.GetShare(connection.ShareType) : null;
                connection.ConnectionMode = (share != null) ? share.State : RzSharingStates.Disconnected;
            }
        }

        /// <summary>
        /// A click toggles the share: a connected share is disconnected, and any other state starts
        /// a connect. Clicks without a host, a sharing manager or a share of that type are ignored.
        /// </summary>
        private void rzConnection_RzOnConnect(object sender, EventArgs e)
        {
            RzConnectionControl connection = sender as RzConnectionControl;
            if (connection == null || _Host == null || _Host.SharingManager == null)
            {
                return;
            }

            RzShareBase share = _Host.SharingManager.GetShare(connection.ShareType);
            if (share == null)
            {
                return;
            }

            if (share.State == RzSharingStates.Connected)
            {
                // The interim Disconnecting or Connecting state is set before the call, so the
                // control shows it while the call runs.
                connection.ConnectionMode = RzSharingStates.Disconnecting;
                share.Disconnect();
            }
            else
            {
                connection.ConnectionMode = RzSharingStates.Connecting;
                share.Connect();
            }

            // Once the call returns, the interim mode is replaced by whatever state the share now
            // reports.
            connection.ConnectionMode = share.State;
        }

        #endregion

        #region General

        private void btnDataTrackingOn_Click(object sender, RoutedEventArgs e)
        {
            SetDataTracking(true);
        }

        private void btnDataTrackingOff_Click(object sender, RoutedEventArgs e)
        {
            SetDataTracking(false);
        }

        /// <summary>
        /// The registry value is "1" or "0". The shortcut state is read back from the analytics
        /// settings afterwards, the same way the enable-message view does it.
        /// </summary>
        private void SetDataTracking(bool enabled)
        {
            RegistryManager.WriteAnalyticsSettings(RegistryDefinitions.ENABLEDVALUE, enabled ? "1" : "0");
            RzConfiguratorMessenger.ZenmeMexEnableTracking(enabled);
            // Without a host, the registry and the configurator are still updated and only the
            // shortcut is skipped.
            if (_Host != null)
            {
                _Host.EnableSettingShortcut(!AnalyticsSettings.IsAnalyticsEnabled());
            }
        }

        private void btnUnitMetric_Click(object sender, RoutedEventArgs e)
        {
            SetMeasurementSystem(MeasurementSystemType.Metric);
        }

        private void btnUnitImperial_Click(object sender, RoutedEventArgs e)
        {
            SetMeasurementSystem(MeasurementSystemType.Imperial);
        }

        /// <summary>
        /// Stores the units ("1" metric, "2" imperial) and hands them to the manager, which tells the views.
        /// </summary>
        private void SetMeasurementSystem(MeasurementSystemType type)
        {
            // The enum's integer value is stored as a string, and the same integer goes to the
            // configurator.
            RegistryManager.WriteAnalyticsSettings(RegistryDefinitions.MEASUREMENTSYSTEM, ((int)type).ToString());
            RzConfiguratorMessenger.ZenmeMexUpdateMeasurementSystem((int)type);
            // Without a host, only the manager is left unchanged, so the registry and the views
            // can disagree until the next load.
            if (_Host != null)
            {
                _Host.TheManager.MeasurementType = type;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        #endregion
    }
}
