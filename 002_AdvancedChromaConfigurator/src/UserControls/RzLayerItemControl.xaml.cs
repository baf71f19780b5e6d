namespace AdvancedChromaConfigurator.UserControls
{
    using Ixtelin.ChromaCoreManager.Common;
    using Ixtelin.ChromaCoreManager.Layers;
    using Ixtelin.Wpf.Localization;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for RzLayerItemControl.xaml
    /// </summary>
    public partial class RzLayerItemControl : UserControl
    {
        private RzLayerFile _LayerFile;
        private bool _IsActive;
        private EventHandler _OnStateChanged;
        private EventHandler _OnLayerTypeChanged;
        private EventHandler _OnLayerVisibilityChanged;
        /// <summary>
        /// Raised while the LayerFile setter syncs the combo box. Without it,
        /// cmbMore_SelectionChanged would remove the layer and put a new one in its place.
        /// </summary>
        private bool _SkipSelectionEvents;

        public RzLayerItemControl()
        {
            this.InitializeComponent();

            this.PopulateMoreItems();
        }

        /// <summary>
        /// Populates the combo box containing all the 'MORE' items.
        /// </summary>
        private void PopulateMoreItems()
        {
            this.cmbMore.Items.Clear();

            foreach (RzLayerTypes type in RzLayerUtils.GetLayerTypes())
            {
                // None is never offered, so a selection in the menu always names a real layer
                // type.
                if (type == RzLayerTypes.None)
                {
                    continue;
                }

                var cbi = new ComboBoxItem();
                cbi.Content = LocalizationManager.GetString(RzConverter.ToString(type)).ToUpper();
                // The handlers cast the enum back from Tag. Items without a Tag are skipped there.
                cbi.Tag = type;

                this.cmbMore.Items.Add(cbi);
            }
        }

        public IRzWindowHost RzWindowHost { get; set; }

        public RzLayerFile LayerFile
        {
            get
            {
                return this._LayerFile;
            }
            set
            {
                this._LayerFile = value;

                // A null layer file leaves the text and the checkbox showing their previous
                // values.
                if (this._LayerFile != null)
                {
                    this.Text = LocalizationManager.GetString(RzConverter.ToString(this._LayerFile.LayerType));
                    // _LayerFile is already assigned at this point. If the checkbox handler runs,
                    // it sees equal states and does not mark the layer dirty.
                    this.chbVisible.IsChecked = this._LayerFile.IsEnabled;
                }

                // Stop from triggering selection event
                this._SkipSelectionEvents = true;

                // Change the SELECTED item in the more combo box..
                foreach (ComboBoxItem item in this.cmbMore.Items)
                {
                    if (item.Tag == null || this._LayerFile == null)
                    {
                        continue;
                    }

                    RzLayerTypes type = (RzLayerTypes)item.Tag;
                    if (type == this._LayerFile.LayerType)
                    {
                        item.IsSelected = true;
                        break;
                    }
                }

                // Re-enable events
                this._SkipSelectionEvents = false;
            }
        }

        [System.ComponentModel.Browsable(true)]
        public string Text
        {
            get
            {
                return this.btnContents.Content.ToString();
            }
            set
            {
                // The value must not be null. It is stored upper-cased, so the getter returns the
                // upper-cased text, not the text that was set.
                this.btnContents.Content = value.ToUpper();
            }
        }

        [System.ComponentModel.Browsable(true)]
        public bool IsActive
        {
            get
            {
                return this._IsActive;
            }
            set
            {
                // OnStateChanged fires only on a real change. A repeated ActivateState raises
                // nothing, and SelectFirst depends on that.
                if (this._IsActive == value)
                {
                    return;
                }

                this._IsActive = value;
                this.borderActiveIndicator.Visibility = this._IsActive ? Visibility.Visible : Visibility.Hidden;

                if (this._OnStateChanged != null)
                {
                    this._OnStateChanged.Invoke(this, new EventArgs());
                }
            }
        }

        public void ActivateState()
        {
            this.IsActive = true;
        }

        public void DeactivateState()
        {
            this.IsActive = false;
        }

        #region Custom Events

        public event EventHandler OnStateChanged
        {
            add
            {
                this._OnStateChanged += value;
            }
            remove
            {
                this._OnStateChanged -= value;
            }
        }

        public event EventHandler OnLayerTypeChanged
        {
            add
            {
                this._OnLayerTypeChanged += value;
            }
            remove
            {
                this._OnLayerTypeChanged -= value;
            }
        }

        public event EventHandler OnLayerVisibilityChanged
        {
            add
            {
                this._OnLayerVisibilityChanged += value;
            }
            remove
            {
                this._OnLayerVisibilityChanged -= value;
            }
        }

        #endregion

        public bool IsChecked
        {
            get
            {
                return (this.chbVisible.IsChecked == true);
            }
            set
            {
                this.chbVisible.IsChecked = value;
            }
        }

        private void btnContents_Click(object sender, RoutedEventArgs e)
        {
            this.ActivateState();
        }

        private void chbVisible_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (this._LayerFile == null)
            {
                return;
            }

            // This parses as (IsEnabled != IsChecked) == true. An indeterminate (null) checkbox
            // always counts as a change and disables the layer.
            if (this._LayerFile.IsEnabled != this.chbVisible.IsChecked == true)
            {
                this._LayerFile.IsEnabled = this.chbVisible.IsChecked == true;
                this._LayerFile.IsDirty = true;
            }

            // Raised on every check change, including when the layer's state already matched.
            if (this._OnLayerVisibilityChanged != null)
            {
                this._OnLayerVisibilityChanged.Invoke(this, new EventArgs());
            }
        }

        private void cmbMore_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._SkipSelectionEvents)
            {
                return;
            }

            ComboBoxItem cbi = this.cmbMore.SelectedItem as ComboBoxItem;
            if (cbi != null && cbi.Tag != null)
            {
                if (this.RzWindowHost != null)
                {
                    var type = (RzLayerTypes)cbi.Tag;
                    if (type != RzLayerTypes.None)
                    {
                        // Steps run in this order: remove the old layer, delete its effect, then
                        // add a layer of the chosen type.
                        RzLayerFile currLayerFile = this._LayerFile;

                        this.RzWindowHost.UiLayerManager.RemoveLayer(currLayerFile);
                        // LayerFile still returns the old file here, because _LayerFile is
                        // reassigned only on the next line.
                        this.RzWindowHost.DeleteCurrentLayerEffect(this.LayerFile);
                        this._LayerFile = this.RzWindowHost.UiLayerManager.AddNewLayer(type);

                        // If AddNewLayer returns null, _LayerFile stays null and the old text
                        // remains.
                        if (this._LayerFile != null)
                        {
                            this.Text = LocalizationManager.GetString(RzConverter.ToString(this._LayerFile.LayerType));
                        }
                    }
                }
            }

            // Raised for every selection that is not skipped, even when no host was set and
            // nothing was replaced.
            if (this._OnLayerTypeChanged != null)
            {
                this._OnLayerTypeChanged.Invoke(this, new EventArgs());
            }
        }

        public event EventHandler<MouseButtonEventArgs> OnContentsLeftButtonDownEvent;

        public event EventHandler<MouseButtonEventArgs> OnContentsLeftButtonUpEvent;

        public event EventHandler<MouseEventArgs> OnContentsMouseMoveEvent;

        /// <summary>
        /// The Preview (tunnelling) events arrive before the Button consumes the left-button press
        /// for Click. That lets the list track drags on an item.
        /// </summary>
        private void btnContents_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.OnContentsLeftButtonDownEvent != null)
            {
                this.OnContentsLeftButtonDownEvent(this, e);
            }
        }

        private void btnContents_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.OnContentsLeftButtonUpEvent != null)
            {
                this.OnContentsLeftButtonUpEvent(this, e);
            }
        }

        private void btnContents_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (this.OnContentsMouseMoveEvent != null)
            {
                this.OnContentsMouseMoveEvent(this, e);
            }
        }
    }
}
