/*
 * Links keyboard keys to the active group of a spectrum-cycling layer file. GeneratePanel builds
 * the panel with its data file and host. On each selection event, OnUpdateDisplayedProperties
 * rebuilds the group from the selected shapes and marks the file and the layer manager dirty.
 * ApplyDefaultToSelections has the group take each selected key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Ixtelin.ChromaCoreManager.Common;
using Ixtelin.ChromaCoreManager.Layers;
using AdvancedChromaConfigurator;
using AdvancedChromaConfigurator.UserControls;

namespace AdvancedChromaConfigurator.LayerPanels
{
    /// <summary>
    /// Interaction logic for RzSpectrumCyclingLayerPanel.xaml
    /// </summary>
    public partial class RzSpectrumCyclingLayerPanel : RzBaseLayerPanel
    {
        /// <summary>
        /// Stays null when the file passed to GeneratePanel is not an RzLayerFileSpectrum, and then
        /// every display update returns at once.
        /// </summary>
        private RzLayerFileSpectrum _DataFile;

        public RzSpectrumCyclingLayerPanel(RzLayerFile file)
            : base(file)
        {
            InitializeComponent();
            Background = Brushes.Transparent;
        }

        public static RzSpectrumCyclingLayerPanel GeneratePanel(IRzWindowHost host, RzLayerFile layerfile)
        {
            // The initializer runs after the constructor, so these fields are unset while
            // InitializeComponent runs.
            return new RzSpectrumCyclingLayerPanel(layerfile)
            {
                _DataFile = layerfile as RzLayerFileSpectrum,
                RzWindowHost = host,
                _SelectedItems = null
            };
        }

        private void ResetValues()
        {
        }

        protected override void OnUpdateDisplayedProperties(List<RzShape> selecteditems, List<RzLayerEffectProperties> groups, bool hasnullgroup, bool isselectionevent)
        {
            if (_DataFile == null)
            {
                return;
            }

            this._SelectedItems = selecteditems;

            if (this._SelectedItems != null)
            {
                this.IsEnabled = false;

                // selection event - expecting unique keys in selected items 
                if (isselectionevent)
                {
                    // Indicators are cleared on the old members before the group is emptied,
                    // because afterwards they can no longer be found.
                    foreach (RzKeyInfo item in _DataFile.ActiveGroup.KeyInfoItems)
                    {
                        var shape = (RzShape)item.Host;
                        shape.IsShowingIndicator = false;
                    }

                    _DataFile.DisassociateGroups();

                    // The group is replaced rather than merged: old keys A and B with B and C
                    // selected leave only B and C, both indicated.
                    _DataFile.ActiveGroup.KeyInfoItems.Clear();

                    foreach (RzShape shape in this._SelectedItems)
                    {
                        _DataFile.ActiveGroup.KeyInfoItems.Add(shape.KeyInfo);

                        // Keeps AssociatedGroups free of duplicates when a key is reselected.
                        if (!shape.KeyInfo.AssociatedGroups.Contains(_DataFile.ActiveGroup))
                            shape.KeyInfo.AssociatedGroups.Add(_DataFile.ActiveGroup);

                        shape.IsShowingIndicator = true;
                    }

                    _DataFile.IsDirty = true;

                    _RzWindowHost.UiLayerManager.SetLayerManagerAsDirty();
                }
            }
            else
            {
                this.IsEnabled = true;
            }
        }

        public override void ApplyDefaultToSelections()
        {
            // Checks the host's selection count but iterates _SelectedItems from the last display
            // update.
            if (this._RzWindowHost.SelectionManager.SelectedKeyItems.Count == 0)
                return;

            foreach (RzShape shape in this._SelectedItems)
            {
                _DataFile.ActiveGroup.ConsumeKey(shape.KeyInfo);
                shape.IsShowingIndicator = true;
            }

            _DataFile.IsDirty = true;
        }

        protected override void OnApplyChangesToSelections()
        {
        }
    }
}
