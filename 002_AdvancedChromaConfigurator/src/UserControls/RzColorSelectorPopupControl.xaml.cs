/*
 * Popup that edits one color through linked views: a selector with a luminosity value, an RGB
 * indicator, a preview indicator and a preset palette. Each change handler pushes the new color
 * into the other views and resets luminosity to 0.5. Adjust sets the color and places the popup at
 * a reference control. Add to palette writes to RZSHAREDPALETTE and records the slot, and Done
 * commits that slot, hides the popup and raises OnHide.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AdvancedChromaConfigurator.UserControls
{
    /// <summary>
    /// Interaction logic for RzColorSelectorPopupControl.xaml
    /// </summary>
    public partial class RzColorSelectorPopupControl : UserControl
    {
        public RzColorSelectorPopupControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is the horizontal distance from the popup's left edge to the point placed at the
        /// reference control's centre.
        /// </summary>
        private static double _OffsetX = 66;

        [Browsable(true)]
        public Color ColorValue
        {
            get => indicatorFirst.ColorValue;
            set 
            {
                indicatorFirst.ColorValue = value;
                selectorMain.LuminosityValue = 0.5;
                selectorMain.ColorValue = indicatorFirst.ColorValue;
                rgbindicatorMain.ColorValue = indicatorFirst.ColorValue;
            }
        }

        private int _SelectedPresetPaletteIndex = -1;
        public int SelectedPresetPaletteIndex
        {
            get => _SelectedPresetPaletteIndex;
            set => _SelectedPresetPaletteIndex = value;
        }

        public void Adjust(Color value, int selectedpresetindex, FrameworkElement referencecontrol, Window host)
        {
            if (referencecontrol == null) { return; }

            this.ColorValue = value;
            presetColorMain.UpdateColorDisplayBasedOnPalette();
            this.SelectedPresetPaletteIndex = selectedpresetindex;

            // Will Render it Top Left instead of Center
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;

            // Gets the Point to Render
            // Left = Horizontal Alignment
            // Top = Vertical Alignment
            Point target = referencecontrol.TranslatePoint(new Point(referencecontrol.ActualWidth / 2, referencecontrol.ActualHeight / 2), host);
            // Example: if the reference centre maps to (200, 150) in host and pathBg is 120 high,
            // the margin becomes left 134, top 30.
            Point topleft = new Point(target.X - _OffsetX, target.Y - pathBg.Height);
            this.Margin = new Thickness(topleft.X, topleft.Y, 0, 0);
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            // _PendingPresetIndex is set only by Add to palette and reset to -1 by SetMainColor,
            // so unless Add was clicked after the last SetMainColor, the selected index becomes -1
            // here.
            _SelectedPresetPaletteIndex = _PendingPresetIndex;
            this.Visibility = Visibility.Hidden;
            if (OnHide != null) { OnHide(this, new EventArgs()); }
        }

        private void ColorPickerWithLuminosityControl_OnColorValueChanged_1(object sender, EventArgs e)
        {
            // This guards against the selector raising the event before indicatorFirst has been
            // assigned.
            if (indicatorFirst != null)
            {
                indicatorFirst.ColorValue = selectorMain.ColorValue;
                rgbindicatorMain.ColorValue = indicatorFirst.ColorValue;
            }
        }

        private void presetColorMain_OnColorValueChanged(object sender, EventArgs e)
        {
            SetMainColor(presetColorMain.ColorValue);
        }

        private void SetMainColor(Color value)
        {
            selectorMain.LuminosityValue = 0.5;
            selectorMain.ColorValue = value;
            indicatorFirst.ColorValue = value;
            rgbindicatorMain.ColorValue = value;
            // A color picked from the presets or set through MainColor drops the slot recorded by
            // Add to palette.
            _PendingPresetIndex = -1;
        }

        private void rgbindicatorMain_OnColorValueChanged(object sender, EventArgs e)
        {
            selectorMain.LuminosityValue = 0.5;
            selectorMain.ColorValue = rgbindicatorMain.ColorValue;
            // The RGB indicator is the source here, so it is not written back, and unlike
            // SetMainColor the pending slot is kept.
            indicatorFirst.ColorValue = rgbindicatorMain.ColorValue;
        }

        int _PendingPresetIndex = -1;

        public event EventHandler OnHide;

        public Color MainColor
        {
            get => selectorMain.ColorValue;
            set => SetMainColor(value);
        }

        private void UserControl_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            // Marking the click handled stops it bubbling to the elements behind the popup.
            e.Handled = true;
        }

        private void btnAddToPalette_Click(object sender, RoutedEventArgs e)
        {
            // A negative index means no slot is selected, so ReplaceLast is used and the index is
            // set to 7. Otherwise the selected slot is overwritten.
            if (_SelectedPresetPaletteIndex >= 0)
            {
                RZSHAREDPALETTE.SetColor(_SelectedPresetPaletteIndex, indicatorFirst.ColorValue);
            }
            else
            {
                _SelectedPresetPaletteIndex = 7;
                RZSHAREDPALETTE.ReplaceLast(indicatorFirst.ColorValue);
            }

        // Recorded as pending so that the next Done keeps this slot as the selected index.
        _PendingPresetIndex = _SelectedPresetPaletteIndex;
        }
    }
}
