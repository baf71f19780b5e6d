using System;
using System.ComponentModel;
using System.Windows.Controls;
using Ixtelin.DataTracking.Common;
using Ixtelin.Wpf.Localization;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// Header bar of a tab view: the device selector (first item: all devices) and the period selector.
    /// </summary>
    public partial class RzViewHeaderBarControl : UserControl
    {
        private bool _IsStatsDataSupported = true;

        public RzViewHeaderBarControl()
        {
            InitializeComponent();

            cbiAllDevices.Content = LocalizationManager.ResourceManager.GetString("ALL");
            // Index 0 is the all-devices item, so a new header starts on all devices.
            RzDeviceSelector.SelectedIndex = 0;
        }

        #region Events

        /// <summary>
        /// Raised when the device or the period changes.
        /// </summary>
        [Browsable(true)]
        public event EventHandler OnRzSelectedChanged;

        [Browsable(true)]
        public event EventHandler OnRzDeviceSelectedChanged;

        [Browsable(true)]
        public event EventHandler OnRzPeriodSelectedChanged;

        #endregion

        #region Properties

        /// <summary>
        /// While set, selection changes raise no events.
        /// </summary>
        public bool DisableEventing { get; set; }

        /// <summary>
        /// Whether the view has stats data to pick periods from.
        /// </summary>
        public bool IsStatsDataSupported
        {
            get { return _IsStatsDataSupported; }
            set { _IsStatsDataSupported = value; }
        }

        /// <summary>
        /// -1 when no device is selected.
        /// </summary>
        public int RzSelectedDeviceIndex
        {
            get { return RzDeviceSelector.SelectedIndex; }
            set { RzDeviceSelector.SelectedIndex = value; }
        }

        public ComboBoxItem RzSelectedDeviceItem
        {
            get { return RzDeviceSelector.SelectedItem as ComboBoxItem; }
        }

        public int RzSelectedPeriodIndex
        {
            get { return RzPeriodSelector.SelectedIndex; }
            set { RzPeriodSelector.SelectedIndex = value; }
        }

        /// <summary>
        /// The period of the selected item; None when no period is selected. Setting a period the selector does
        /// not hold (None included) keeps the current one, so PopulateHistory keeps the list's default.
        /// </summary>
        public HistoryTypes RzSelectedHistory
        {
            get
            {
                ComboBoxItem item = RzPeriodSelector.SelectedItem as ComboBoxItem;
                if (item == null || !(item.Tag is HistoryTypes))
                {
                    return HistoryTypes.None;
                }
                return (HistoryTypes)item.Tag;
            }
            set
            {
                // Linear search: the first item whose Tag matches wins, so a duplicate period
                // always selects the earlier item.
                for (int i = 0; i < RzPeriodSelector.Items.Count; i++)
                {
                    ComboBoxItem item = RzPeriodSelector.Items[i] as ComboBoxItem;
                    if (item != null && item.Tag is HistoryTypes && (HistoryTypes)item.Tag == value)
                    {
                        RzPeriodSelector.SelectedIndex = i;
                        return;
                    }
                }
            }
        }

        #endregion

        #region Period list

        /// <summary>
        /// The Tag carries the period that RzSelectedHistory returns and matches against; the text
        /// is display only.
        /// </summary>
        public void AddHistoryItem(string text, HistoryTypes history)
        {
            ComboBoxItem item = new ComboBoxItem();
            item.Content = text;
            item.Tag = history;
            RzPeriodSelector.Items.Add(item);
        }

        /// <summary>
        /// After clearing, nothing is selected and RzSelectedHistory reads None until an item is
        /// picked again.
        /// </summary>
        public void ClearPeriodSelector()
        {
            RzPeriodSelector.Items.Clear();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// The device event is raised before the combined one. DisableEventing lets callers change
        /// the selection in code without raising either.
        /// </summary>
        private void RzDeviceSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DisableEventing)
            {
                return;
            }

            if (OnRzDeviceSelectedChanged != null)
            {
                OnRzDeviceSelectedChanged(this, new EventArgs());
            }
            if (OnRzSelectedChanged != null)
            {
                OnRzSelectedChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Same order as for devices: the period event first, then the combined one.
        /// </summary>
        private void RzPeriodSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DisableEventing)
            {
                return;
            }

            if (OnRzPeriodSelectedChanged != null)
            {
                OnRzPeriodSelectedChanged(this, new EventArgs());
            }
            if (OnRzSelectedChanged != null)
            {
                OnRzSelectedChanged(this, new EventArgs());
            }
        }

        #endregion
    }
}
