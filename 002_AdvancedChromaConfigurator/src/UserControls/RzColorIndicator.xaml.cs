/*
 * Displays a colour swatch as the foreground of the button btnMain and layers selection, random
 * and null-value states over it. The colour lives in _Brush, and each state setter writes
 * btnMain's foreground, background or border directly. IsRandom drives IsSelectable, which
 * re-applies IsSelected, so setting one property can restyle the button through the others. A
 * click marks the control selected and then raises OnClick. Disabling swaps the swatch for the
 * shared null pattern, and enabling restores _Brush.
 */
namespace AdvancedChromaConfigurator.UserControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for RZColorIndicator.xaml
    /// </summary>
    public partial class RzColorIndicator : UserControl, INullablePropertyControl
    {
        private SolidColorBrush _Brush;
        private bool _IsSelected;
        private bool _IsSelectable;
        private EventHandler _Click;
        private bool _IsNullPropertyValue;

        public RzColorIndicator()
        {
            this.InitializeComponent();
            this.Background = Brushes.Transparent;
            // Until ColorValue is set, the swatch shows the shared null pattern rather than a real
            // colour.
            this._Brush = RZSHAREDPALETTE.NullPatternValue;
            this.btnMain.Foreground = this._Brush;
        }

        #region Public API

        /// <summary>
        /// Gets or sets whether the control is selected.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public bool IsSelected
        {
            get
            {
                return this._IsSelected;
            }
            set
            {
                // The value is stored even when the control is not selectable, so IsSelectable can
                // re-apply it later.
                this._IsSelected = value;

                // The lime background appears only when the control is both selectable and
                // selected; every other combination gives white.
                if (this._IsSelectable)
                {
                    if (value)
                    {
                        this.btnMain.Background = Brushes.Lime;
                    }
                    else
                    {
                        this.btnMain.Background = Brushes.White;
                    }
                }
                else
                {
                    this.btnMain.Background = Brushes.White;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the indicator is random.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public bool IsRandom
        {
            get
            {
                // The state is read back from the button's current foreground, so while the
                // control is disabled and showing the null pattern this returns false.
                return this.btnMain.Foreground == Brushes.Transparent;
            }
            set
            {
                if (value)
                {
                    this.btnMain.Foreground = Brushes.Transparent;
                    // A random indicator has no visible colour, so it is also made unselectable.
                    // This clears the lime selection background but leaves _IsSelected as it was.
                    this.IsSelectable = false;
                }
                else
                {
                    this.btnMain.Foreground = this._Brush;
                    this.IsSelectable = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the indicator is selectable.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public bool IsSelectable
        {
            get
            {
                return this._IsSelectable;
            }
            set
            {
                // The flag must be stored before IsSelected is re-applied, because that setter
                // reads _IsSelected to choose the background.
                this._IsSelectable = value;

                this.IsSelected = this._IsSelected;

                if (this._IsSelectable)
                {
                    this.btnMain.BorderBrush = Brushes.Lime;
                }
                else
                {
                    this.btnMain.BorderBrush = Brushes.Transparent;
                }
            }
        }

        /// <summary>
        /// Gets or sets the foreground color of the button
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public System.Windows.Media.Color ColorValue
        {
            get
            {
                return this._Brush.Color;
            }
            set
            {
                // Each set replaces the brush rather than changing the old one. Assigning a colour
                // also counts as a real value, so the null marker is hidden.
                this._Brush = new SolidColorBrush(value);
                this.btnMain.Foreground = this._Brush;
                this._IsNullPropertyValue = false;

                this.UpdateDisplayBasedOnIsNull();
            }
        }

        #endregion

        private void btnMain_Click(object sender, RoutedEventArgs e)
        {
            // Selection is applied before handlers run, so they already see IsSelected as true.
            this.IsSelected = true;

            if (this._Click != null)
            {
                // Handlers receive this control as the sender, not the inner button.
                this._Click.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Occurs when the control is clicked.
        /// </summary>
        public event EventHandler OnClick
        {
            add
            {
                this._Click += value;
            }
            remove
            {
                this._Click -= value;
            }
        }

        #region INullablePropertyControl Members

        /// <summary>
        /// Setting this immediately shows or hides the boxNullProperty overlay.
        /// </summary>
        public bool IsNullPropertyValue
        {
            get
            {
                return this._IsNullPropertyValue;
            }
            set
            {
                this._IsNullPropertyValue = value;
                this.UpdateDisplayBasedOnIsNull();
            }
        }

        private void UpdateDisplayBasedOnIsNull()
        {
            if (this._IsNullPropertyValue)
            {
                this.boxNullProperty.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden rather than Collapsed keeps the overlay's layout space, so the swatch
                // does not shift.
                this.boxNullProperty.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region ColorIndicator is disabled, show a greyed out swatch
        public bool IsTransparent
        {
            get;
            set;
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsEnabled)
            {
                btnMain.Foreground = this._Brush;
                // The null overlay is refreshed on re-enable so it again matches the stored flag.
                UpdateDisplayBasedOnIsNull();
            }
            else
            {
                // Only the foreground changes here; _Brush is kept so the colour comes back when
                // the control is enabled again.
                btnMain.Foreground = RZSHAREDPALETTE.NullPatternValue;
            }
        }
        #endregion
    }
}
