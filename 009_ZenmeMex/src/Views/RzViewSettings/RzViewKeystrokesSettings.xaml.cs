/*
 * A settings overlay for the keystroke heat map that edits its frequency with a slider.
 * SetReferenceView must be called first, because Show does nothing until both the view and the
 * host are set. Show then snapshots the current frequency, renders the map as a background image,
 * marks the host busy and animates the overlay in. Each slider move recolors the live map and
 * re-renders the preview. Save commits the chosen frequency to the view, while Cancel or Back
 * restores the slider to the snapshot; all three end in Hide, which clears the busy flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


using ZenmeMex.UserControls;
using System.Windows.Media;

namespace ZenmeMex.Views
{
    public partial class RzViewKeystrokesSettings : UserControl, IRzSettings
    {
        #region Members

        /// <summary>
        /// Last slider value applied to the preview; Save copies it into the view.
        /// </summary>
        private double selectedFrequency = 0;
        /// <summary>
        /// Frequency captured at Show; cancelling restores the slider to it.
        /// </summary>
        private double _savedFrequency = 0;
        public double SavedFrequency
        {
            get { return _savedFrequency; }
            set { _savedFrequency = value; }
        }

        // Keystroke Map
        private RzViewKeyStrokesmap _View;

        private IRzViewHost _Host;

        #endregion

        // Initialise the UI
        public RzViewKeystrokesSettings()
        {
            InitializeComponent();
        }

        #region UI Package functions

        public void SetReferenceView(IRzView view, IRzViewHost host)
        {
            // Save view links
            _View = view as RzViewKeyStrokesmap;
            _Host = host;
        }

        public void Show()
        {
            if (_Host == null || _View == null)
            {
                return;
            }

            _savedFrequency = _View.Frequency;

            this.rzSliderFrequency.Value = _savedFrequency;

            // Take a screenshot of current View.
            imgBackground.Source = RzViewHelper.RenderBitmap(_View.rzKeyStrokesMap);

            _Host.SetBusy(true);

            pnlHeatmapMain.Margin = new Thickness(0, RzUiHelper.SettingsViewTop, 0, 0);

            // The left margin pushes the content past the game list, using the expanded or
            // collapsed width.
            if (_Host.IsGameListExpanded == true)
            {
                gridContents.Margin = new Thickness(RzUiHelper.SettingsViewExpandedWidth, 0, 0, 0);
            }
            else
            {
                gridContents.Margin = new Thickness(RzUiHelper.SettingsViewCollapsedWidth, 0, 0, 0);
            }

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

        public void UpdateLanguage()
        {

        }

        #endregion


        #region UI Events Handling

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            PerformCancel();
        }

        private void PerformCancel()
        {
            // Only the slider is reset; the view's Frequency is untouched because only Save writes
            // it.
            this.rzSliderFrequency.Value = _savedFrequency;
            Hide();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (_View == null)
            {
                return;
            }

            // The snapshot and the view both take the last applied value, so a later Cancel
            // restores to what was just saved.
            _savedFrequency = selectedFrequency;
            _View.Frequency = _savedFrequency;

            // Update Heatmap
            _View.UpdateScreenShot();

            _View.UpdateGameSettings();
        
            Hide();
        }

        #endregion

        private void rzSliderFrequency_OnValueChanged(object sender, EventArgs e)
        {
            // Skips the recolor and re-render when the event reports an unchanged value.
            if (selectedFrequency != rzSliderFrequency.Value)
            {
                // begin updating preview
                selectedFrequency = rzSliderFrequency.Value;
                // Both ends of the color range come from the same ColorValue, so the map is
                // recolored from a single slider color.
                Color minColor = rzSliderFrequency.ColorValue;
                Color maxColor = rzSliderFrequency.ColorValue;
                _View.rzKeyStrokesMap.UpdateColors(minColor, maxColor, selectedFrequency);

                GC.Collect();

                // Re-renders the recolored map so the background preview shows the new frequency.
                imgBackground.Source = RzViewHelper.RenderBitmap(_View.rzKeyStrokesMap);
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            PerformCancel();
        }

    }

}
