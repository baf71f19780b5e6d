namespace AdvancedChromaConfigurator.UserControls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for RzPatternComboBox.xaml
    /// </summary>
    public partial class RzPatternComboBox : UserControl, INullablePropertyControl
    {
        #region Fields

        private LinearGradientBrush _ActiveGradient = null;

        private bool _SkipSelectionEvent = false;

        public event EventHandler OnSelectedPatternChanged;

        // Defines the public indicator that this value has null state
        private bool _IsNullPropertyValue = false;

        #endregion

        #region CTOR

        public RzPatternComboBox()
        {
            InitializeComponent();

            // select first by default that isn't custom
            this.cmbPatternSelector.SelectedIndex = 0;
            var customItem = itemCustom;

            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                RzUiHelper.PopulatePresetPatterns(this.cmbPatternSelector);
                cmbPatternSelector.SelectionChanged += cmbPatternSelector_SelectionChanged;

                // Adding the custom item at the bottom of the pre-populated list of patterns
                this.cmbPatternSelector.Items.Add(customItem);
            }
        }

        #endregion

        #region Properties

        public LinearGradientBrush ActiveGradient
        {
            get
            {
                return _ActiveGradient;
            }
            set
            {
                SelectCustom(value);
            }
        }

        public int SelectedIndex
        {
            get { return this.cmbPatternSelector.SelectedIndex; }
            set
            {
                // -1 clears the selection. Values out of range are ignored.
                if (value >= -1 && value < this.cmbPatternSelector.Items.Count)
                {
                    // The display is refreshed from the old selection, and the event is raised
                    // before the index changes. The selection handler may then raise it a second
                    // time.
                    if (_IsNullPropertyValue)
                    {
                        _IsNullPropertyValue = false;
                        UpdatePatternDisplayBasedOnSelection();

                        if (this.OnSelectedPatternChanged != null)
                            OnSelectedPatternChanged(this, new System.EventArgs());
                    }

                    this.cmbPatternSelector.SelectedIndex = value;
                }
            }
        }

        public bool IsCustomPattern { get { return itemCustom.IsSelected; } }

        #endregion

        #region Methods

        void cmbPatternSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_SkipSelectionEvent)
                return;

            // -1, as set by the null state, keeps the control in the null state.
            if (this.cmbPatternSelector.SelectedIndex != -1)
                IsNullPropertyValue = false;

            UpdatePatternDisplayBasedOnSelection();

            if (this.OnSelectedPatternChanged != null)
                OnSelectedPatternChanged(this, new System.EventArgs());
        }

        private void UpdatePatternDisplayBasedOnSelection()
        {
            var item = this.cmbPatternSelector.SelectedItem as ComboBoxItem;
            if (item != null)
            {
                this.ActivePattern.Fill = item.Foreground;
                // If the item's Foreground is not a LinearGradientBrush, _ActiveGradient becomes
                // null.
                this._ActiveGradient = this.ActivePattern.Fill as LinearGradientBrush;
            }
        }

        public void SelectCustom(LinearGradientBrush brush)
        {
            _ActiveGradient = brush;
            itemCustom.Foreground = brush;
            this.ActivePattern.Fill = _ActiveGradient;
            itemCustom.Visibility = System.Windows.Visibility.Visible;

            // Selecting the custom item raises no OnSelectedPatternChanged, even when reached
            // through the ActiveGradient setter.
            _SkipSelectionEvent = true;
            this.cmbPatternSelector.SelectedIndex = this.cmbPatternSelector.Items.Count - 1;
            _SkipSelectionEvent = false;
        }

        #endregion
        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            if (RZSHAREDPALETTE.IsCustomBrushAvailable)
            {
                itemCustom.Foreground = RZSHAREDPALETTE.CustomGradientBrush;
                itemCustom.Visibility = System.Windows.Visibility.Visible;
            }
        }

        #region INullPropertyControl Implementation

        public bool IsNullPropertyValue
        {
            get
            {
                return _IsNullPropertyValue;
            }
            set
            {
                _IsNullPropertyValue = value;

                if (_IsNullPropertyValue)
                {
                    this.cmbPatternSelector.SelectedIndex = -1;
                    this.ActivePattern.Fill = RZSHAREDPALETTE.NullPatternValue;
                }
                else
                {
                    // Restores the last gradient, which may be null.
                    this.ActivePattern.Fill = _ActiveGradient;
                }

                boxDisabledBox.Visibility = _IsNullPropertyValue ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
        }

        #endregion

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This shares the box with the null state, so whichever of the two runs last decides
            // its visibility.
            boxDisabledBox.Visibility = this.IsEnabled ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Shows or hides an item on its index; index should be referring to an index from the ComboBox items that are ComboBoxItems, 
        /// this values is handled by the property SelectedIndex 
        ///     https://msdn.microsoft.com/en-us/library/system.windows.controls.combobox.selectedindex%28v=vs.110%29.aspx
        /// </summary>
        /// <param name="index">Index to show or hide</param>
        /// <param name="show">flag indicating wether to show or hide the item</param>
        public void ShowItem(int index, bool show)
        {
            // The bounds check counts all items, while the index counts only ComboBoxItems.
            // Collapsing an item hides it without removing it, so the indices stay the same.
            if (index >= 0 && index < this.cmbPatternSelector.Items.Count)
            {
                ComboBoxItem item = null;
                var itemIndex = -1;
                foreach (var itemObj in this.cmbPatternSelector.Items)
                {
                    item = itemObj as ComboBoxItem;
                    if (item != null)
                    {
                        itemIndex++;
                        if (itemIndex == index)
                        {
                            item.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                            break;
                        }
                    }
                }
            }
        }
    }
}
