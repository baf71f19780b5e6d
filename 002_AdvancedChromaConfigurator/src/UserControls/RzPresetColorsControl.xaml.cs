/*
 * Shows eight preset color buttons whose foreground colors come from the shared palette and are
 * refreshed whenever that palette raises its change event. Clicking a button, or setting
 * SelectedIndex, gives it a lime background, copies its foreground color into ColorValue and
 * raises OnColorValueChanged. Deselect only clears the highlight and keeps the last color.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;

namespace AdvancedChromaConfigurator.UserControls
{
    /// <summary>
    /// Interaction logic for RzPresetColorsControl.xaml
    /// </summary>
    public partial class RzPresetColorsControl : UserControl
    {
        private Color _ColorValue = Colors.Transparent;
        private Button _ActiveButton;

        public RzPresetColorsControl()
        {
            InitializeComponent();
            // The buttons get their palette colors before the change handler is attached, so they
            // are colored even if the palette never changes.
            UpdateColorDisplayBasedOnPalette();
            _ActiveButton = null;
            RZSHAREDPALETTE.OnValueChanged += new EventHandler(RZPRESETPALETTE_OnValueChanged);
        }

        private void RZPRESETPALETTE_OnValueChanged(object sender, EventArgs e)
        {
            UpdateColorDisplayBasedOnPalette();
        }

        [System.ComponentModel.Browsable(true)]
        public Color ColorValue
        {
            get
            {
                return _ColorValue;
            }
        }

        public int SelectedIndex
        {
            get
            {
                if (_ActiveButton == null)
                    return -1;
                else
                    return presetContainer.Children.IndexOf(_ActiveButton);
            }

            set
            {
                if (value >= 0 && value < presetContainer.Children.Count)
                {
                    // A child that is not a Button casts to null and SetActiveButton ignores it,
                    // so the previous selection stays in place.
                    SetActiveButton(presetContainer.Children[value] as Button);
                }
                else
                {
                    // Any out-of-range index, including -1, clears the selection without changing
                    // ColorValue or raising the event.
                    Deselect();
                }
            }
        }
        
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;

            SetActiveButton(btn);
        }

        private void SetActiveButton(Button btn)
        {
            if (btn != null)
            {
                SolidColorBrush colorBrush = btn.Foreground as SolidColorBrush;

                if (_ActiveButton != null)
                {
                    _ActiveButton.Background = Brushes.Transparent;
                }

                _ActiveButton = btn;
                // The event fires again when the same button is chosen twice, but only when the
                // button's foreground is a SolidColorBrush.
                _ActiveButton.Background = Brushes.Lime;
                if (colorBrush != null)
                {
                    _ColorValue = colorBrush.Color;

                    if (OnColorValueChanged != null)
                        OnColorValueChanged(this, new EventArgs());
                }
            }
        }

        public event EventHandler OnColorValueChanged;

        /// <summary>
        /// Indices 0 to 7 of RZSHAREDPALETTE.COLORS feed btn0 to btn7. ColorValue is not updated
        /// here, so after a palette change it keeps the color read when the button was last
        /// selected.
        /// </summary>
        public void UpdateColorDisplayBasedOnPalette()
        {
            btn0.Foreground = new SolidColorBrush(RZSHAREDPALETTE.COLORS[0]);
            btn1.Foreground = new SolidColorBrush(RZSHAREDPALETTE.COLORS[1]);
            btn2.Foreground = new SolidColorBrush(RZSHAREDPALETTE.COLORS[2]);
            btn3.Foreground = new SolidColorBrush(RZSHAREDPALETTE.COLORS[3]);
            btn4.Foreground = new SolidColorBrush(RZSHAREDPALETTE.COLORS[4]);
            btn5.Foreground = new SolidColorBrush(RZSHAREDPALETTE.COLORS[5]);
            btn6.Foreground = new SolidColorBrush(RZSHAREDPALETTE.COLORS[6]);
            btn7.Foreground = new SolidColorBrush(RZSHAREDPALETTE.COLORS[7]);
        }

        public void Deselect()
        {
            if (_ActiveButton != null)
            {                
                _ActiveButton.Background = Brushes.Transparent;
                _ActiveButton = null;
            }            
        }
    }
}
