/*
 * Shows a column of game items that switches between a wide and a narrow width and passes its
 * buttons' clicks on as events. The Mode setter is the only place that sets the width and the
 * expand-button glyph, so both the constructor and btnExpand_Click go through it. The click
 * handler changes Mode before raising OnCollapse or OnExpand, so subscribers already see the new
 * width. CloseContents and OpenContents hide or show the items and disable or enable the button
 * panel together.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Wpf.Localization;
using ZenmeMex.Views;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// The game list: a column of game selector items that can be collapsed to a narrow strip,
    /// with add, reload, edit and expand/collapse buttons.
    /// </summary>
    public partial class RzExpandingViewerControl : UserControl
    {
        public enum ExpandingViewerMode
        {
            Expanded = 0,
            Collapsed = 1,
        }

        /// <summary>
        /// The field starts as Expanded, but the width is only applied once the constructor assigns
        /// Mode.
        /// </summary>
        private ExpandingViewerMode _Mode = ExpandingViewerMode.Expanded;

        public RzExpandingViewerControl()
        {
            InitializeComponent();

            txtTab.Text = LocalizationManager.ResourceManager.GetString("ALL_GAMES");
            btnAdd.Content = LocalizationManager.ResourceManager.GetString("ADD");
            btnEdit.Content = LocalizationManager.ResourceManager.GetString("EDIT_GAME");
            // Assigning through the property rather than the field applies the expanded width and
            // the "<" glyph at start-up.
            Mode = ExpandingViewerMode.Expanded;
        }

        #region Events

        [Browsable(true)]
        public event EventHandler OnAddClick;

        [Browsable(true)]
        public event EventHandler OnReloadClick;

        [Browsable(true)]
        public event EventHandler OnEditClick;

        [Browsable(true)]
        public event EventHandler OnExpand;

        [Browsable(true)]
        public event EventHandler OnCollapse;

        [Browsable(true)]
        public event EventHandler OnTabClick;

        #endregion

        #region Properties

        /// <summary>
        /// The game selector items shown in the list.
        /// </summary>
        public UIElementCollection Items
        {
            // This is the panel's live child collection, so adding or removing elements here
            // changes the list on screen directly.
            get { return pnlItems.Children; }
        }

        public ExpandingViewerMode Mode
        {
            get { return _Mode; }
            set
            {
                _Mode = value;
                // Both widths come from RzViewHelper. Assigning the current mode again still
                // reapplies them.
                Width = (_Mode == ExpandingViewerMode.Expanded) ? RzViewHelper.GameListExpandedWidth : RzViewHelper.GameListCollapseWidth;
                btnExpand.Content = (_Mode == ExpandingViewerMode.Expanded) ? "<" : ">";
            }
        }

        #endregion

        #region Contents

        /// <summary>
        /// Hides the list while the program is busy.
        /// </summary>
        public void CloseContents()
        {
            // Hidden keeps the scroll area's layout space, so the control does not shrink while
            // its contents are hidden.
            scrollContents.Visibility = Visibility.Hidden;
            // Disabling the panel disables every button inside it until OpenContents enables it
            // again.
            pnlButtons.IsEnabled = false;
        }

        public void OpenContents()
        {
            scrollContents.Visibility = Visibility.Visible;
            pnlButtons.IsEnabled = true;
        }

        #endregion

        #region Event handlers

        private void btnTab_Click(object sender, RoutedEventArgs e)
        {
            // Clicks with no subscriber are dropped. Each raise passes this control as sender and
            // a new EventArgs.
            if (OnTabClick != null)
            {
                OnTabClick(this, new EventArgs());
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (OnAddClick != null)
            {
                OnAddClick(this, new EventArgs());
            }
        }

        private void btnReload_Click(object sender, RoutedEventArgs e)
        {
            if (OnReloadClick != null)
            {
                OnReloadClick(this, new EventArgs());
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (OnEditClick != null)
            {
                OnEditClick(this, new EventArgs());
            }
        }

        private void btnExpand_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between the two modes. For example, a click while Expanded sets the collapse
            // width and ">" and then raises OnCollapse only.
            if (_Mode == ExpandingViewerMode.Expanded)
            {
                Mode = ExpandingViewerMode.Collapsed;
                if (OnCollapse != null)
                {
                    OnCollapse(this, new EventArgs());
                }
            }
            else
            {
                Mode = ExpandingViewerMode.Expanded;
                if (OnExpand != null)
                {
                    OnExpand(this, new EventArgs());
                }
            }
        }

        #endregion
    }
}
