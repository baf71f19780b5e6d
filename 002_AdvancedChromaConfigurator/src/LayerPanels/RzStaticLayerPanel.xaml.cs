/*
 * Edits the static colour of the selected key shapes in one layer file. The presets, RGB entry,
 * colour picker and colour indicator are kept in step: a change in one is copied into the others,
 * and UpdateGroupProperties then calls ApplyChangesToSelections. That leads to
 * OnApplyChangesToSelections, which moves each selected key into the group holding that colour and
 * tints the shape. Selection changes go through OnUpdateDisplayedProperties, which merges the
 * groups' colours, and then UpdateUiDisplay, which writes them to the controls while
 * _SkipGroupPropertyUpdates keeps those writes from being applied back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

using Ixtelin.ChromaCoreManager.Common;
using Ixtelin.ChromaCoreManager.Layers;
using AdvancedChromaConfigurator.UserControls;

using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace AdvancedChromaConfigurator.LayerPanels
{
    public partial class RzStaticLayerPanel : RzBaseLayerPanel
    {

        /// <summary>
        /// Set by GeneratePanel and re-read from the base class's _LayerFile on each update; null
        /// if that file is not a static layer file.
        /// </summary>
        private RzLayerFileStatic _DataFile = null;
        /// <summary>
        /// True while UpdateUiDisplay writes control values, so the change events those writes
        /// raise do not reapply colours to the keys.
        /// </summary>
        private bool _SkipGroupPropertyUpdates = false;


        public RzStaticLayerPanel(RzLayerFile file)
            : base(file)
        {
            InitializeComponent();
            this.Background = System.Windows.Media.Brushes.Transparent; // let window's background to show through.
        }

        public static RzStaticLayerPanel GeneratePanel(IRzWindowHost host, RzLayerFile layerfile)
        {
            RzStaticLayerPanel panel = new RzStaticLayerPanel(layerfile);

            panel._DataFile = layerfile as RzLayerFileStatic;
            panel.RzWindowHost = host;

            return panel;
        }

        private void selectorColorPicker_OnColorValueChanged(object sender, EventArgs e)
        {
            // A picker change is mirrored into the indicator and RGB control, applied to the
            // groups, and then also passed to the host's colour manager for the selected keys.
            selectorColor.ColorValue = selectorColorPicker.ColorValue;
            selectorRgb.ColorValue = selectorColor.ColorValue;
            UpdateGroupProperties();
            _RzWindowHost.ColorManager.ApplyColorToSelectedKeyItems(selectorColorPicker.ColorValue);
        }

        private void selectorPresets_OnColorValueChanged(object sender, EventArgs e)
        {
            // Luminosity is reset to 0.5 before the preset colour is set on the picker.
            selectorColorPicker.LuminosityValue = 0.5;
            selectorColorPicker.ColorValue = selectorPresets.ColorValue;
            selectorColor.ColorValue = selectorPresets.ColorValue;
            selectorRgb.ColorValue = selectorColor.ColorValue;
            UpdateGroupProperties();
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            SetToDefaults();
            ApplyChangesToSelections();
        }


        private void selectorRgb_OnColorValueChanged(object sender, EventArgs e)
        {
            // The same mirroring as for presets, starting from the typed RGB value.
            selectorColorPicker.LuminosityValue = 0.5;
            selectorColorPicker.ColorValue = selectorRgb.ColorValue;
            selectorColor.ColorValue = selectorRgb.ColorValue;
            UpdateGroupProperties();
        }

        private void UpdateGroupProperties()
        {
            if (_SkipGroupPropertyUpdates) return;
            // The data file is re-read from the base layer file each time, and nothing is applied
            // if it is not a static file.
            _DataFile = _LayerFile as RzLayerFileStatic;
            if (_DataFile != null)
                ApplyChangesToSelections();
        }


        protected override void OnUpdateDisplayedProperties(List<RzShape> selecteditems, List<RzLayerEffectProperties> groups, bool hasnullgroup, bool isselectionevent)
        {
            _SelectedItems = selecteditems;

            // With nothing selected, the panel shows nulled values and is disabled.
            if (_SelectedItems.Count == 0)
            {
                UpdateUiDisplay(RzLayerEffectStaticProperties.GetNulledValueProperties());
                this.IsEnabled = false;
                return;
            }

            this.IsEnabled = true;


            RzLayerEffectStaticProperties combinedproperty;

            // No groups, or a selected key without a group, shows a null colour; otherwise
            // groups[0]'s colour is shown unless another group's colour differs by Equals, which
            // marks it null, so two red groups show red while red and blue show no colour.
            if (groups.Count > 0)
            {
                if (hasnullgroup)
                {
                    combinedproperty = RzLayerEffectStaticProperties.GetNulledValueProperties();
                }
                else
                {
                    combinedproperty = RzLayerEffectStaticProperties.GetDefaults();

                    RzLayerEffectStaticProperties basegroup = (RzLayerEffectStaticProperties)groups[0];
                    combinedproperty.Color = basegroup.Color;
                    foreach (RzLayerEffectStaticProperties group in groups)
                    {
                        if (group != basegroup)
                        {
                            if (!combinedproperty.Color.Equals(group.Color))
                                combinedproperty.Color.IsNullPropertyValue = true;
                        }
                    }
                }
            }
            else
            {
                combinedproperty = RzLayerEffectStaticProperties.GetNulledValueProperties();
            }

            UpdateUiDisplay(combinedproperty);
        }

        public override void SetToDefaults()
        {
            base.SetToDefaults();
            RzLayerEffectStaticProperties defaults = RzLayerEffectStaticProperties.GetDefaults();
            UpdateUiDisplay(defaults);
        }

        public override void SetToNullProperties()
        {
            base.SetToNullProperties();
            RzLayerEffectStaticProperties defaults = RzLayerEffectStaticProperties.GetNulledValueProperties();
            UpdateUiDisplay(defaults);
        }


        private void UpdateUiDisplay(RzLayerEffectStaticProperties prop)
        {
            _SkipGroupPropertyUpdates = true;
            // A null colour blanks the indicator, picker and RGB controls; otherwise all three get
            // the same converted colour, and random is turned off in both cases.
            if (prop.Color.IsNullPropertyValue)
            {
                selectorColor.IsRandom = false;
                selectorColor.IsNullPropertyValue = true;
                selectorColorPicker.IsNullPropertyValue = true;
                selectorRgb.IsNullPropertyValue = true;
            }
            else
            {
                selectorRgb.IsNullPropertyValue = false;
                selectorColorPicker.IsNullPropertyValue = false;
                selectorColor.IsRandom = false;
                selectorColor.IsNullPropertyValue = false;
                selectorColor.ColorValue = RzUiHelper.ToColor(prop.Color);
                selectorColorPicker.ColorValue = selectorColor.ColorValue;
                selectorRgb.ColorValue = selectorColor.ColorValue;
            }
            _SkipGroupPropertyUpdates = false;
        }

        protected override void OnApplyChangesToSelections()
        {
            if (_SelectedItems != null && _SelectedItems.Count > 0)
            {
                _DataFile.IsDirty = true;
                RzLayerEffectStaticProperties grouptobeapplied = null;
                foreach (RzShape shape in _SelectedItems)
                {
                    // Editing a layer whose template key is one of these eight names switches it
                    // to the custom template in both the file and the host; from the second key on
                    // the key is already custom, so this runs at most once per apply.
                    if ((_DataFile.TemplateKey == "FPS") ||
                        (_DataFile.TemplateKey == "MMO") ||
                        (_DataFile.TemplateKey == "MOBA") ||
                        (_DataFile.TemplateKey == "RTS") ||
                        (_DataFile.TemplateKey == "CSGO") ||
                        (_DataFile.TemplateKey == "DOTA") ||
                        (_DataFile.TemplateKey == "LOL") ||
                        (_DataFile.TemplateKey == "SC2"))
                    {
                        _DataFile.TemplateKey = XMLDefines.XMLV_CUSTOM;
                        RzWindowHost.SetToCustomTemplate();
                    }

                    RzLayerEffectStaticProperties propertygroup = null;
                    // Only the colour is carried over from the key's existing static group, or the
                    // defaults are used if it has none; GetCurrentUiValues then replaces that
                    // colour unless the indicator is null.
                    RzLayerEffectStaticProperties newgroup = shape.KeyInfo.ActiveGroup as RzLayerEffectStaticProperties;
                    if (newgroup == null)
                    {
                        propertygroup = RzLayerEffectStaticProperties.GetDefaults();
                    }
                    else
                    {
                        propertygroup = new RzLayerEffectStaticProperties();
                        propertygroup.Color.Copy(newgroup.Color);
                    }
                    GetCurrentUiValues(propertygroup);

                    // The key joins the group returned for this colour, and its shape is filled
                    // with a brush made from that group's colour.
                    grouptobeapplied = _DataFile.GetGroup(propertygroup) as RzLayerEffectStaticProperties;
                    if (grouptobeapplied != null)
                    {
                        grouptobeapplied.ConsumeKey(shape.KeyInfo);
                        shape.Fill = RzUiHelper.ToSolidColorBrush(grouptobeapplied.Color, 127);
                    }
                }
                _DataFile.OrganizeGroupings();

                // When the selection had no groups at all, the controls are refreshed from the
                // last group applied, and the flag is cleared so this happens only once.
                if (_IsAllNullGroupSelection && grouptobeapplied != null)
                {
                    UpdateUiDisplay(grouptobeapplied);
                    _IsAllNullGroupSelection = false;
                }
            }
        }

        private void GetCurrentUiValues(RzLayerEffectStaticProperties activegroup)
        {
            // A null indicator, as with a mixed selection, keeps each key's own colour.
            if (!selectorColor.IsNullPropertyValue)
            {
                activegroup.Color = RzUiHelper.ToRgbItem(selectorColor.ColorValue, false);
            }
        }

        public override void ApplyDefaultToSelections()
        {
            // Does nothing without selected keys; otherwise the keys join the default group, their
            // indicators are hidden, the colour manager paints them the default colour and the
            // controls show it.
            if (_RzWindowHost.SelectionManager.SelectedKeyItems.Count == 0) return;
            
            RzLayerEffectStaticProperties propertygroup = RzLayerEffectStaticProperties.GetDefaults();
            RzLayerEffectStaticProperties addedgroup = _DataFile.GetGroup(propertygroup) as RzLayerEffectStaticProperties;
            foreach (RzShape shape in _SelectedItems)
            {
                addedgroup.ConsumeKey(shape.KeyInfo);
                shape.IsShowingIndicator = false;
            }
            _DataFile.OrganizeGroupings();

            _RzWindowHost.ColorManager.ApplyColorToSelectedKeyItems(RzUiHelper.ToColor(addedgroup.Color));
            UpdateUiDisplay(addedgroup);
        }

        private void btnClearEffect_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the key settings is left to the host, when one is set.
            if (_RzWindowHost != null)
                _RzWindowHost.ClearKeySettings();
        }
    }
}
