using System;
using System.Collections.Generic;
using System.Windows;

using AdvancedChromaConfigurator.UserControls;

using Ixtelin.ChromaCoreManager.Layers;
using Ixtelin.ChromaCoreManager.Common;
using System.ComponentModel;


namespace AdvancedChromaConfigurator.LayerPanels
{
    /// <summary>
    /// Interaction logic for RzWaveLayerPanel.xaml
    /// </summary>
    public partial class RzWaveLayerPanel : RzBaseLayerPanel
    {
        private System.Windows.Media.LinearGradientBrush _CustomPattern = new System.Windows.Media.LinearGradientBrush();
        private RzLayerFileWave _DataFile;
        /// <summary>
        /// Set while UpdateUiDisplay changes the pattern selector, so its handler neither copies
        /// the gradient into the stops nor regroups keys.
        /// </summary>
        private bool _SkipSelectorPatternEvents;
        /// <summary>
        /// Set during UpdateUiDisplay and UpdateEndTypeOptions; handlers and
        /// OnApplyChangesToSelections return early while it is set, so filling the UI never
        /// rewrites keys.
        /// </summary>
        private bool _SkipPropertyChangeEvents;


        #region Constructor ================================================================================

        public RzWaveLayerPanel(RzLayerFile file)
            : base(file)
        {
            InitializeComponent();

            // The end-type combo must be filled before GetEndType, SetEndType or GetEndTypeItem
            // can find its items.
            RzUiHelper.PopulateWithEndTypes(this.selectorEnd);

            this.Background = System.Windows.Media.Brushes.Transparent;
        }

        public static RzWaveLayerPanel GeneratePanel(IRzWindowHost host, RzLayerFile layerfile)
        {
            RzWaveLayerPanel panel = new RzWaveLayerPanel(layerfile);
            panel._DataFile = layerfile as RzLayerFileWave;
            panel.RzWindowHost = host;

            // Times has no field in the defaults, so its default is fixed at 1.
            RzLayerEffectWaveProperties defaultData = RzLayerEffectWaveProperties.GetDefaults();
            panel.selectorSpeed.DefaultValue = defaultData.Speed;
            panel.selectorWidth.DefaultValue = defaultData.Width;
            panel.selectorPause.DefaultValue = defaultData.Pause;
            panel.selectorAngle.DefaultValue = defaultData.Angle;
            panel.selectorTimes.DefaultValue = 1;

            // This layer lists the wave pattern and hides the ripple pattern.
            panel.selectorPattern.ShowItem(RzUiHelper.ToPatternIndex(RzChromaDefaults.PATTERNID_RIPPLE), false);
            panel.selectorPattern.ShowItem(RzUiHelper.ToPatternIndex(RzChromaDefaults.PATTERNID_WAVE), true);

            return panel;
        }

        #endregion


        #region Event Handlers =============================================================================

        /// <summary>
        /// Marks the click handled so it does not bubble up to parent elements.
        /// </summary>
        private void generic_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The preset becomes the color of the selected stop, and the rebuilt gradient is then
        /// applied to the keys.
        /// </summary>
        private void selectorPresetColor_OnColorValueChanged(object sender, EventArgs e)
        {
            this.selectorColor.ColorValue = this.selectorPresetColor.ColorValue;
            this.selectorColorStops.StopColorValue = this.selectorColor.ColorValue;
            this.ApplyNewPattern();
        }

        private void selectorColorStops_OnSelectedStopChanged(object sender, EventArgs e)
        {
            // This can fire while the XAML is loading, before selectorColor exists.
            if (this.selectorColor != null)
            {
                this.selectorColor.ColorValue = this.selectorColorStops.StopColorValue;
            }
        }

        private void selectorColorStops_OnPatternChanged(object sender, EventArgs e)
        {
            this.selectorPattern.ActiveGradient = this.selectorColorStops.ActiveGradient;
            this.ApplyNewPattern();
        }

        private void selectorColor_OnClick(object sender, EventArgs e)
        {
            this.ShowColorSelectorPopup(this.selectorColor.ColorValue, this.selectorPresetColor.SelectedIndex, this.selectorColor);
        }

        public override void OnColorSelectorPopupHide()
        {   //Reload the colors in case they were changed
            this.selectorColor.ColorValue = ColorSelectorPopup.ColorValue;
            this.selectorPresetColor.SelectedIndex = ColorSelectorPopup.SelectedPresetPaletteIndex;
            this.selectorColorStops.StopColorValue = this.selectorColor.ColorValue;
            this.ApplyNewPattern();
        }

        private void selector_OnValueChanged(object sender, EventArgs e)
        {
            if (this._SkipPropertyChangeEvents)
                return;

            this.ApplyChangesToSelections();
        }

        private void selector_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (this._SkipPropertyChangeEvents)
                return;

            // UpdateEndTypeOptions may switch the end type, which raises
            // selectorEnd_SelectionChanged. The flag keeps that from applying part way, so only
            // the single apply below runs.
            this._SkipPropertyChangeEvents = true;
            this.UpdateEndTypeOptions();
            this._SkipPropertyChangeEvents = false;

            this.ApplyChangesToSelections();
        }

        private void selectorPattern_OnSelectedPatternChanged(object sender, EventArgs e)
        {
            if(this._SkipSelectorPatternEvents)
            {
                return;
            }

            this.selectorColorStops.ActiveGradient = this.selectorPattern.ActiveGradient;
            // Index -1 means no pattern is chosen, so the stops editor is disabled.
            this.selectorColorStops.IsEnabled = !(this.selectorPattern.SelectedIndex == -1);

            if (this._DataFile != null)
            {   //this must be saved to the layer file, since it is not enough to save just the PatternId

                this.ApplyChangesToSelections();
            }
        }

        private void selectorEnd_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // This can fire while the XAML is loading, before selectorTimes exists.
            if (this.selectorTimes == null)
                return;

            RzEndTypes eType = RzUiHelper.GetEndType(this.selectorEnd);
            // Times is enabled, and taken out of its null state, even while events are skipped, so
            // UpdateUiDisplay setting END_AFTER still unlocks the field.
            this.selectorTimes.IsEnabled = (eType == RzEndTypes.END_AFTER);

            if (this.selectorTimes.IsEnabled == true && this.selectorTimes.IsNullPropertyValue == true)
            {
                this.selectorTimes.IsNullPropertyValue = false;
            }

            if (this._SkipPropertyChangeEvents)
                return;

            this.ApplyChangesToSelections();
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            this.SetToDefaults();

            //Apply new settings to current selections
            this.ApplyChangesToSelections();
        }


        #endregion


        #region Private Methods ============================================================================

        /// <summary>
        /// A custom gradient is stored once on the layer file, not per group, so it is written
        /// there before the keys are regrouped.
        /// </summary>
        private void ApplyNewPattern()
        {
            if(this._DataFile != null)
            {
                if (this.selectorPattern.IsCustomPattern == true)
                {
                    //Write to data file
                    this._DataFile.CustomPattern = RzUiHelper.ToPatternItem(this.selectorPattern.ActiveGradient);
                }

                this.ApplyChangesToSelections();
            }
        }

        #endregion


        #region Virtual Methods ============================================================================

        public override void SetToDefaults()
        {
            base.SetToDefaults();
            RzLayerEffectWaveProperties def = RzLayerEffectWaveProperties.GetDefaults();
            this.UpdateUiDisplay(def);
        }

        public override void SetToNullProperties()
        {
            base.SetToNullProperties();
            RzLayerEffectWaveProperties def = RzLayerEffectWaveProperties.GetNulledValueProperties();
            this.UpdateUiDisplay(def);
        }

        /// <summary>
        /// Returns early while the UI is being filled, so displayed values are not applied back to
        /// the keys.
        /// </summary>
        protected override void OnApplyChangesToSelections()
        {
            if (this._SkipPropertyChangeEvents == true)
                return;

            RzLayerEffectWaveProperties temp;
            RzLayerEffectWaveProperties newGroup = null;

            //do we really have selected keys
            if (this._SelectedItems != null
                && this._SelectedItems.Count > 0)
            {
                this._DataFile.IsDirty = true;

                RzLayerEffectWaveProperties active;
                foreach (RzShape shape in this._SelectedItems)
                {
                    temp = null;

                    active = shape.KeyInfo.ActiveGroup as RzLayerEffectWaveProperties;
                    if (active == null)
                    {   //The key is assigned to the default property group
                        temp = RzLayerEffectWaveProperties.GetDefaults();
                    }
                    else
                    {   //Otherwise, clone the current group element
                        // The active group is cloned so that editing it does not alter the group
                        // other keys may still share.
                        temp = RzLayerEffectWaveProperties.Clone(active);
                    }

                    this.GetCurrentUiValues(temp);

                    //Changing properties, or assigning to a key, will change the group.
                    //So grab the group anew from the file with the new properties
                    newGroup = this._DataFile.GetGroup(temp) as RzLayerEffectWaveProperties;

                    if (newGroup != null)
                    {   //When present on a key, consume the key into this group - this will change the group the key is assigned to

                        newGroup.ConsumeKey(shape.KeyInfo);
                        shape.IsShowingIndicator = true;
                    }
                }

                this._DataFile.OrganizeGroupings();

                // When no selected key had a group, the display switches to the last group
                // assigned.
                if (this._IsAllNullGroupSelection == true && newGroup != null)
                {   //A new group selection has been made

                    this.UpdateUiDisplay(newGroup);
                    this._IsAllNullGroupSelection = false;
                }
            }
        }

        /// <summary>
        /// Each field is copied only when its selector is not null, so a mixed value keeps each
        /// key's own setting. With speeds 3 and 5 shown as null, changing the width keeps 3 and 5.
        /// </summary>
        private void GetCurrentUiValues(RzLayerEffectWaveProperties activegroup)
        {
            if(!this.selectorPattern.IsNullPropertyValue)
            {
                activegroup.PatternId = RzUiHelper.ToPatternId(this.selectorPattern.SelectedIndex);

                if(this.selectorPattern.IsCustomPattern == true)
                {   //save to data file
                    this._DataFile.CustomPattern = RzUiHelper.ToPatternItem(this.selectorPattern.ActiveGradient);
                }
            }

            if(!this.selectorWidth.IsNullPropertyValue)
            {
                activegroup.Width = this.selectorWidth.Value;
            }
            if(!this.selectorSpeed.IsNullPropertyValue)
            {
                activegroup.Speed = this.selectorSpeed.Value;
            }
            if(!this.selectorPause.IsNullPropertyValue)
            {
                // The selector value is scaled by 1000 when stored and divided back in
                // UpdateUiDisplay; 2.5 is stored as 2500.
                activegroup.Pause = this.selectorPause.Value * 1000;
            }
            if (!this.selectorSplit.IsNullPropertyValue())
            {
                activegroup.Split.Value = this.selectorSplit.IsChecked ?? false;
            }
            if(!this.selectorAngle.IsNullPropertyValue)
            {
                activegroup.Angle = this.selectorAngle.Value;
            }
            // None means neither radio button is checked, which happens for a mixed selection, so
            // Start is left as it was.
            if(this.GetCurrentStartTrigger() != RzTriggerTypes.None)
            {
                activegroup.Start = this.GetCurrentStartTrigger();
            }
            if (!this.selectorEnd.IsNullPropertyValue())
            {
                activegroup.End.EndType = RzUiHelper.GetEndType(this.selectorEnd);
            }
            if(!this.selectorTimes.IsNullPropertyValue)
            {
                // Times is stored whenever it is not null, whatever the end type.
                activegroup.End.DoubleValue = this.selectorTimes.Value;
            }
        }

        /// <summary>
        /// Keypress wins if both radio buttons report checked.
        /// </summary>
        private RzTriggerTypes GetCurrentStartTrigger()
        {
            if (this.selectorKeyPress.IsChecked ?? false)
            {
                return(RzTriggerTypes.Keypress);
            }
            else if (this.selectorAutomatic.IsChecked ?? false)
            {
                return(RzTriggerTypes.Auto);
            }
            else
            {
                return(RzTriggerTypes.None);
            }
        }

        /// <summary>
        /// The KEYPRESS end option is offered only when the start trigger is a keypress. If it is
        /// hidden while selected, the end type falls back to END_AFTER.
        /// </summary>
        private void UpdateEndTypeOptions()
        {
            if(this.selectorKeyPress.IsChecked ?? false)
            {
                System.Windows.Controls.ComboBoxItem cbi = RzUiHelper.GetEndTypeItem(this.selectorEnd, RzEndTypes.KEYPRESS);
                if(cbi != null)
                {
                    cbi.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                System.Windows.Controls.ComboBoxItem cbi = RzUiHelper.GetEndTypeItem(this.selectorEnd, RzEndTypes.KEYPRESS);
                if(cbi != null)
                {
                    cbi.Visibility = System.Windows.Visibility.Collapsed;
                    if(cbi.IsSelected)
                    {
                        RzUiHelper.SetEndType(this.selectorEnd, RzEndTypes.END_AFTER);
                    }
                }
            }
        }

        //
        // This call is responsible to update the display of the properties pane of a particular layer type
        // from current selections.  It accepts a list of groups from the index where the item is selected
        // with nulls in indexes where multiple types of layers are defined.
        //
        protected override void OnUpdateDisplayedProperties(List<RzShape> selecteditems, List<RzLayerEffectProperties> groups, bool hasnullgroup, bool isselectionevent)
        {
            this._SelectedItems = selecteditems;

            if (this._SelectedItems.Count == 0)
            {   //no keys selected
                this.UpdateUiDisplay(RzLayerEffectWaveProperties.GetNulledValueProperties());
                this.IsEnabled = false;
                return;
            }

            //keep pane enabled
            this.IsEnabled = true;


            // Fields that differ across groups get the values UpdateUiDisplay shows as null: ""
            // for the pattern, -1 for numbers, None for start, NONE for end. Widths 4, 4, 6 give
            // -1.
            RzLayerEffectWaveProperties finalSettings;
            if (groups.Count > 0)
            {
                if (hasnullgroup == true)
                {   //Some selections belong to the default group, so display null values
                    finalSettings = RzLayerEffectWaveProperties.GetNulledValueProperties();
                }
                else
                {
                    finalSettings = RzLayerEffectWaveProperties.GetDefaults();

                    RzLayerEffectWaveProperties tempSettings = (RzLayerEffectWaveProperties)groups[0];

                    finalSettings.PatternId = tempSettings.PatternId;
                    finalSettings.Width = tempSettings.Width;
                    finalSettings.Speed = tempSettings.Speed;
                    finalSettings.Pause = tempSettings.Pause;
                    finalSettings.Split = tempSettings.Split;
                    finalSettings.Angle = tempSettings.Angle;
                    finalSettings.Start = tempSettings.Start;
                    finalSettings.End = new EndProperty(tempSettings.End.EndType, tempSettings.End.DoubleValue);

                    foreach (RzLayerEffectWaveProperties setting in groups)
                    {
                        if (setting != tempSettings)
                        {   //Since this setting has already been done, no reason to read it again

                            if (finalSettings.PatternId != setting.PatternId)
                            {
                                finalSettings.PatternId = "";
                            }
                            if (finalSettings.Width != setting.Width)
                            {
                                finalSettings.Width = -1;
                            }
                            if (finalSettings.Speed != setting.Speed)
                            {
                                finalSettings.Speed = -1;
                            }
                            if (finalSettings.Pause != setting.Pause)
                            {
                                finalSettings.Pause = -1;
                            }
                            if (finalSettings.Split != setting.Split)
                            {
                                finalSettings.Split.IsNullPropertyValue = true;
                            }
                            if (finalSettings.Angle != setting.Angle)
                            {
                                finalSettings.Angle = -1;
                            }
                            if (finalSettings.Start != setting.Start)
                            {
                                finalSettings.Start = RzTriggerTypes.None;
                            }
                            // Differing end types clear the whole end. A shared type with
                            // different counts keeps the type but sets the count to 0, which shows
                            // as a null times value.
                            if (finalSettings.End.EndType != setting.End.EndType)
                            {
                                finalSettings.End = new EndProperty(RzEndTypes.NONE, 0);
                            }
                            else if (finalSettings.End.DoubleValue != setting.End.DoubleValue)
                            {
                                finalSettings.End.DoubleValue = 0;
                            }
                        }
                    }
                }
            }
            else
            {   //All selections belong to the default group, so display null values
                finalSettings = RzLayerEffectWaveProperties.GetNulledValueProperties();
            }

            this.UpdateUiDisplay(finalSettings);
        }

        /// <summary>
        /// Negative numbers, an empty pattern id, None, NONE and a count of 0 or less put the
        /// matching selector into its null or unselected state.
        /// </summary>
        private void UpdateUiDisplay(RzLayerEffectWaveProperties prop)
        {
            this._SkipPropertyChangeEvents = true;

            if(!string.IsNullOrEmpty(prop.PatternId))
            {
                _SkipSelectorPatternEvents = true;
                this.selectorPattern.IsNullPropertyValue = false;
                this.selectorColorStops.IsNullPropertyValue = false;
                this.selectorColorStops.IsEnabled = !this.selectorColorStops.IsNullPropertyValue;
                this.selectorColor.IsNullPropertyValue = false;

                //Read into pattern gradient brush
                if (this._DataFile != null)
                {
                    // A custom pattern's gradient comes from the layer file, not from the group.
                    if (RzConverter.IsPatternCustom(prop.PatternId) == true)
                    {   //defined by whatever is in the layer file, default if first time
                        this.selectorPattern.ActiveGradient = RzUiHelper.ToGradient(this._DataFile.CustomPattern);
                    }
                }

                this.selectorPattern.SelectedIndex = RzUiHelper.ToPatternIndex(prop.PatternId);
                this.selectorColorStops.ActiveGradient = this.selectorPattern.ActiveGradient;
                this.selectorColorStops.IsEnabled = !(this.selectorPattern.SelectedIndex == -1);
                _SkipSelectorPatternEvents = false;
            }
            else
            {
                this.selectorPattern.IsNullPropertyValue = true;
                this.selectorColorStops.IsNullPropertyValue = true;
                this.selectorColorStops.IsEnabled = !this.selectorColorStops.IsNullPropertyValue;
                this.selectorColor.IsNullPropertyValue = true;
            }

            if (prop.Speed >= 0)
            {
                this.selectorSpeed.Value = prop.Speed;
            }
            else
            {
                this.selectorSpeed.IsNullPropertyValue = true;
            }
            if (prop.Width >= 0)
            {
                this.selectorWidth.Value = prop.Width;
            }
            else
            {
                this.selectorWidth.IsNullPropertyValue = true;
            }
            if (prop.Pause >= 0)
            {
                this.selectorPause.Value = prop.Pause / 1000;
            }
            else
            {
                this.selectorPause.IsNullPropertyValue = true;
            }
            if (!prop.Split.IsNullPropertyValue)
            {
                this.selectorSplit.IsChecked = prop.Split.Value;
            }
            else
            {
                this.selectorSplit.SetNullPropertyValue();
            }
            if (prop.Angle >= 0)
            {
                this.selectorAngle.Value = prop.Angle;
            }
            else
            {
                this.selectorAngle.IsNullPropertyValue = true;
            }
            if(prop.Start != RzTriggerTypes.None)
            {
                this.selectorKeyPress.IsChecked = (prop.Start == RzTriggerTypes.Keypress);
                // A non-None start always checks exactly one of the two radio buttons.
                this.selectorAutomatic.IsChecked = !(this.selectorKeyPress.IsChecked);
            }
            else
            {
                this.selectorKeyPress.IsChecked = false;
                this.selectorAutomatic.IsChecked = false;
            }
            if (prop.End.EndType != RzEndTypes.NONE)
            {
                RzUiHelper.SetEndType(this.selectorEnd, prop.End.EndType);
            }
            else
            {
                this.selectorEnd.SelectedIndex = -1;
            }
            // Runs after the end type is set, because hiding KEYPRESS can move the selection to
            // END_AFTER.
            this.UpdateEndTypeOptions();
            this.selectorTimes.IsEnabled = (prop.End.EndType == RzEndTypes.END_AFTER);
            if (prop.End.DoubleValue > 0)
            {
                this.selectorTimes.Value = prop.End.DoubleValue;
            }
            else
            {
                this.selectorTimes.IsNullPropertyValue = true;
            }

            // The swatch follows the color of the selected stop in whatever gradient is now shown.
            this.selectorColor.ColorValue = this.selectorColorStops.StopColorValue;
            this._SkipPropertyChangeEvents = false;
        }

        //
        // Directly applies the default settings to the selected keys.
        //
        public override void ApplyDefaultToSelections()
        {
            // Moves every selected key into the group matching the defaults and shows the
            // indicator on each key.
            if (this._RzWindowHost.SelectionManager.SelectedKeyItems.Count == 0)
            {   //no keys selected
                return;
            }

            //Get reference to the default group
            RzLayerEffectWaveProperties def = RzLayerEffectWaveProperties.GetDefaults();
            RzLayerEffectWaveProperties defGroup = this._DataFile.GetGroup(def) as RzLayerEffectWaveProperties;
            foreach (RzShape shape in this._SelectedItems)
            {
                //let the key know about this new group
                defGroup.ConsumeKey(shape.KeyInfo);
                shape.IsShowingIndicator = true;
            }

            this._DataFile.OrganizeGroupings();

            this.UpdateUiDisplay(defGroup);
        }

        private void btnClearEffect_Click(object sender, RoutedEventArgs e)
        {
            if (this._RzWindowHost != null)
            {
                this._RzWindowHost.ClearKeySettings();
            }
        }

        #endregion
    }
}
