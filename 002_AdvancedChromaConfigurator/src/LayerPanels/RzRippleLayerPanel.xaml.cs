using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Ixtelin.ChromaCoreManager.Common;
using Ixtelin.ChromaCoreManager.Layers;
using AdvancedChromaConfigurator;
using AdvancedChromaConfigurator.UserControls;

namespace AdvancedChromaConfigurator.LayerPanels
{
    /// <summary>
    /// Interaction logic for RzRippleLayerPanel.xaml
    /// </summary>
    public partial class RzRippleLayerPanel : RzBaseLayerPanel
    {
        /// <summary>
        /// Assigned by GeneratePanel after construction. It is null when the layer file is not an
        /// RzLayerFileRipple; the pattern handlers check for null, but OnApplyChangesToSelections
        /// does not.
        /// </summary>
        private RzLayerFileRipple _DataFile;
        /// <summary>
        /// While true, UI change handlers do not write into the selected keys. It is set while
        /// values are pushed into the controls from code.
        /// </summary>
        private bool _SkipPropertyChangeEvents = false;
        /// <summary>
        /// Stops selectorPattern_OnSelectedPatternChanged from copying the gradient back while
        /// UpdateUiDisplay sets the pattern index.
        /// </summary>
        private bool _SkipSelectorPatternEvents = false;

        public RzRippleLayerPanel(RzLayerFile file)
            : base(file)
        {
            // Change events raised while the XAML loads and the end-type list fills must not reach
            // the selection.
            _SkipPropertyChangeEvents = true;

            InitializeComponent();
            Background = Brushes.Transparent;

            RzUiHelper.PopulateWithEndTypes(this.selectorEnd);

            // KEYPRESS is never offered as an end type. NEVER starts hidden, and
            // UpdateEndTypeOptions shows it only when the Automatic start is checked.
            ComboBoxItem item = RzUiHelper.GetEndTypeItem(this.selectorEnd, RzEndTypes.KEYPRESS);
            item.Visibility = System.Windows.Visibility.Collapsed;

            item = RzUiHelper.GetEndTypeItem(this.selectorEnd, RzEndTypes.NEVER);
            item.Visibility = System.Windows.Visibility.Collapsed;

            _SkipPropertyChangeEvents = false;
        }

        public static RzRippleLayerPanel GeneratePanel(IRzWindowHost host, RzLayerFile layerfile)
        {
            RzRippleLayerPanel panel = new RzRippleLayerPanel(layerfile);
            panel._DataFile = layerfile as RzLayerFileRipple;
            panel.RzWindowHost = host;
            panel.Margin = new Thickness(0, 0, 0, 0);
            panel.Width = double.NaN;
            panel.Height = double.NaN;

            // Set UI control's default values 
            RzLayerEffectWaveProperties defProp = RzLayerEffectWaveProperties.GetDefaults();
            panel.selectorSpeed.DefaultValue = defProp.Speed;
            // Width is stored at 100 times the selector value, so a stored 500 shows as 5.
            panel.selectorWidth.DefaultValue = defProp.Width / 100;
            panel.selectorPause.DefaultValue = defProp.Pause;
            panel.selectorTimes.DefaultValue = 1;

            // Display only Ripple to the user 
            panel.selectorPattern.ShowItem(RzUiHelper.ToPatternIndex(RzChromaDefaults.PATTERNID_WAVE), false);
            // Only the ripple entry is offered in the pattern list; the wave entry is hidden.
            panel.selectorPattern.ShowItem(RzUiHelper.ToPatternIndex(RzChromaDefaults.PATTERNID_RIPPLE), true);

            return panel;
        }

        #region UI event handling stuff

        private void generic_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled keeps the mouse press from routing further up.
            e.Handled = true;
        }

        private void ApplyNewPattern()
        {
            if (_DataFile != null)
            {
                // The custom gradient is saved to the file even while change events are skipped,
                // so gradient edits are kept.
                if (selectorPattern.IsCustomPattern)
                    _DataFile.CustomPattern = RzUiHelper.ToPatternItem(selectorPattern.ActiveGradient);

                if (_SkipPropertyChangeEvents)
                    return;

                ApplyChangesToSelections();
            }
        }

        private void presetColorSelector_OnColorValueChanged(object sender, EventArgs e)
        {
            selectorColor.ColorValue = selectorPresetColor.ColorValue;
            selectorColorStops.StopColorValue = selectorColor.ColorValue;
            ApplyNewPattern();
        }

        void selectorColorStops_OnSelectedStopChanged(object sender, EventArgs e)
        {
            // This can fire while the XAML is still loading, before selectorColor exists.
            if (selectorColor != null)
                selectorColor.ColorValue = selectorColorStops.StopColorValue;
        }

        void selectorColorStops_OnPatternChanged(object sender, EventArgs e)
        {
            selectorPattern.ActiveGradient = selectorColorStops.ActiveGradient;
            ApplyNewPattern();
        }

        private void colorIndicator_OnClick(object sender, EventArgs e)
        {
            ShowColorSelectorPopup(selectorColor.ColorValue, selectorPresetColor.SelectedIndex, selectorColor);
        }

        public override void OnColorSelectorPopupHide()
        {
            // Nothing is applied when the popup closes with the colour unchanged, so the file is
            // not marked dirty.
            if (selectorColor.ColorValue != ColorSelectorPopup.ColorValue)
            {
                selectorColor.ColorValue = ColorSelectorPopup.ColorValue;
                selectorPresetColor.SelectedIndex = ColorSelectorPopup.SelectedPresetPaletteIndex;
                this.selectorColorStops.StopColorValue = selectorColor.ColorValue;
                ApplyNewPattern();
            }
        }

        private void selector_OnValueChanged(object sender, EventArgs e)
        {
            if (_SkipPropertyChangeEvents)
                return;

            ApplyChangesToSelections();
        }



        private void selectorStart_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (_SkipPropertyChangeEvents)
                return;

            // UpdateEndTypeOptions may switch selectorEnd from NEVER to END_AFTER. That switch
            // would trigger its own apply, so events are muted and a single apply follows.
            _SkipPropertyChangeEvents = true;

            UpdateEndTypeOptions();

            _SkipPropertyChangeEvents = false;

            ApplyChangesToSelections();
        }

        private void UpdateEndTypeOptions()
        {
            // NEVER is offered only with an automatic start. Otherwise it is hidden, and a
            // selected NEVER falls back to END_AFTER.
            if (this.selectorAutomatic.IsChecked == true && this.selectorAutomatic.IsChecked != null)
            {
                ComboBoxItem itemi = RzUiHelper.GetEndTypeItem(this.selectorEnd, RzEndTypes.NEVER);
                itemi.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                ComboBoxItem itemi = RzUiHelper.GetEndTypeItem(this.selectorEnd, RzEndTypes.NEVER);
                itemi.Visibility = System.Windows.Visibility.Collapsed;

                if (itemi.IsSelected)
                    RzUiHelper.SetEndType(this.selectorEnd, RzEndTypes.END_AFTER);
            }
        }

        private void selectorPattern_OnSelectedPatternChanged(object sender, EventArgs e)
        {
            if (this._SkipSelectorPatternEvents)
                return;

            this.selectorColorStops.ActiveGradient = this.selectorPattern.ActiveGradient;

            // SelectedIndex -1 means no pattern is chosen, so the colour stops cannot be edited.
            this.selectorColorStops.IsEnabled = (this.selectorPattern.SelectedIndex != -1);

            if (_DataFile != null)
            {
                ApplyChangesToSelections();
            }
        }

        private void selectorEnd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This can fire while the XAML is still loading, before selectorTimes exists.
            if (this.selectorTimes == null)
                return;

            RzEndTypes type = RzUiHelper.GetEndType(this.selectorEnd);
            // A repeat count only applies to END_AFTER. Clearing the null state makes the enabled
            // field show a value.
            this.selectorTimes.IsEnabled = (type == RzEndTypes.END_AFTER);
            if (this.selectorTimes.IsEnabled && this.selectorTimes.IsNullPropertyValue)
            {
                this.selectorTimes.IsNullPropertyValue = false;
            }

            // The enabled state above is kept up to date even while UpdateUiDisplay has events
            // muted.
            if (_SkipPropertyChangeEvents)
                return;

            ApplyChangesToSelections();
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            SetToDefaults();
            ApplyChangesToSelections();
        }

        /// <summary>
        /// Each selected key starts from its own ripple group, or from the defaults if it has none.
        /// The non-null UI fields are laid over it, and the key moves to the matching group from
        /// the file. Fields left null keep each key's own value.
        /// </summary>
        protected override void OnApplyChangesToSelections()
        {
            if (_SkipPropertyChangeEvents)
                return;

            RzLayerEffectRippleProperties prop = null;
            RzLayerEffectRippleProperties newGroup = null;

            if (this._SelectedItems != null && this._SelectedItems.Count > 0)
            {
                _DataFile.IsDirty = true;

                foreach (RzShape shape in this._SelectedItems)
                {
                    prop = null;

                    RzLayerEffectRippleProperties active = shape.KeyInfo.ActiveGroup as RzLayerEffectRippleProperties;

                    if (active == null)
                    {
                        prop = RzLayerEffectRippleProperties.GetDefaults();
                    }
                    else
                    {
                        // A clone, so editing it does not change the shared group that other keys
                        // still use.
                        prop = RzLayerEffectRippleProperties.Clone(active);
                    }

                    GetCurrentUiValues(prop);




                    // Get one from the group
                    newGroup = _DataFile.GetGroup(prop) as RzLayerEffectRippleProperties;

                    // Associate it with this item
                    if (newGroup != null)
                    {
                        newGroup.ConsumeKey(shape.KeyInfo);

                        shape.IsShowingIndicator = true;
                    }


                }

                // Regroups only once, after every key has been moved.
                _DataFile.OrganizeGroupings();


                // If it was an empty group, get one from the group
                if (_IsAllNullGroupSelection && newGroup != null)
                {
                    UpdateUiDisplay(newGroup);
                    _IsAllNullGroupSelection = false;
                }

            }
        }

        /// <summary>
        /// Copies only the non-null UI fields; null fields leave the value already in activegroup.
        /// </summary>
        private void GetCurrentUiValues(RzLayerEffectRippleProperties activegroup)
        {
            if (!this.selectorPattern.IsNullPropertyValue)
            {
                activegroup.PatternId = RzUiHelper.ToPatternId(this.selectorPattern.SelectedIndex);

                if (this.selectorPattern.IsCustomPattern)
                    _DataFile.CustomPattern = RzUiHelper.ToPatternItem(this.selectorPattern.ActiveGradient);
            }

            if (!this.selectorWidth.IsNullPropertyValue)
            {
                activegroup.Width = (this.selectorWidth.Value * 100);
            }

            if (!this.selectorSpeed.IsNullPropertyValue)
            {
                activegroup.Speed = (this.selectorSpeed.Value);
            }

            if (!this.selectorPause.IsNullPropertyValue)
            {
                // Pause is stored at 1000 times the selector value, so 2 becomes 2000.
                activegroup.Pause = (this.selectorPause.Value * 1000);
            }

            // None means neither start option is checked. The key then keeps its existing trigger.
            if (GetCurrentStartTrigger() != RzTriggerTypes.None)
            {
                activegroup.Start = GetCurrentStartTrigger();
            }

            if (!RzUiExtentions.IsNullPropertyValue(this.selectorEnd))
            {
                activegroup.End.EndType = RzUiHelper.GetEndType(this.selectorEnd);
            }

            if (!this.selectorTimes.IsNullPropertyValue)
            {
                activegroup.End.DoubleValue = this.selectorTimes.Value;
            }

        }

        /// <summary>
        /// Shows the merged settings of the selected groups. A field that differs between groups
        /// gets a mixed marker: "" for PatternId, -1 for numbers, None for Start, NONE for the end
        /// type, 0 for the end value. UpdateUiDisplay shows these markers as null. If any key has
        /// no group, every field is shown null.
        /// </summary>
        protected override void OnUpdateDisplayedProperties(List<RzShape> selecteditems, List<RzLayerEffectProperties> groups, bool hasnullgroup, bool isselectionevent)
        {
            this._SelectedItems = selecteditems;

            if (_SelectedItems.Count == 0)
            {
                UpdateUiDisplay(RzLayerEffectRippleProperties.GetNulledValueProperties());
                // With nothing selected, the panel is disabled and its controls are shown null.
                this.IsEnabled = false;
            }
            else
            {
                this.IsEnabled = true;

                RzLayerEffectRippleProperties prop = null;

                if (groups.Count > 0)
                {
                    if (hasnullgroup)
                    {
                        prop = RzLayerEffectRippleProperties.GetNulledValueProperties();
                    }
                    else
                    {
                        prop = RzLayerEffectRippleProperties.GetDefaults();

                        // Assumes every group in the list is a ripple group; any other type makes
                        // the cast throw.
                        RzLayerEffectRippleProperties referenceGroup = (RzLayerEffectRippleProperties)groups[0];

                        prop.PatternId = referenceGroup.PatternId;
                        prop.Width = referenceGroup.Width;
                        prop.Speed = referenceGroup.Speed;
                        prop.Pause = referenceGroup.Pause;
                        prop.Start = referenceGroup.Start;
                        // A fresh EndProperty, so setting DoubleValue to 0 below cannot change
                        // referenceGroup.End.
                        prop.End = new EndProperty(referenceGroup.End.EndType, referenceGroup.End.DoubleValue);


                        foreach (RzLayerEffectRippleProperties group in groups)
                        {
                            if (group != referenceGroup)
                            {
                                if (prop.PatternId != group.PatternId)
                                    prop.PatternId = "";

                                if (prop.Width != group.Width)
                                    prop.Width = -1;

                                if (prop.Speed != group.Speed)
                                    prop.Speed = -1;

                                if (prop.Pause != group.Pause)
                                    prop.Pause = (-1);

                                if (prop.Start != group.Start)
                                    prop.Start = RzTriggerTypes.None;

                                // Differing end types clear both type and count. The same type
                                // with differing counts clears only the count.
                                if (prop.End.EndType != group.End.EndType)
                                    prop.End = new EndProperty(RzEndTypes.NONE, 0);
                                else if (prop.End.DoubleValue != group.End.DoubleValue)
                                    prop.End.DoubleValue = 0;
                            }
                        }
                    }
                }
                else
                {
                    prop = RzLayerEffectRippleProperties.GetNulledValueProperties();
                }
                UpdateUiDisplay(prop);
            }
        }

        public override void SetToDefaults()
        {
            base.SetToDefaults();
            RzLayerEffectRippleProperties prop = RzLayerEffectRippleProperties.GetDefaults();
            UpdateUiDisplay(prop);
        }

        public override void SetToNullProperties()
        {
            base.SetToNullProperties();
            RzLayerEffectRippleProperties prop = RzLayerEffectRippleProperties.GetNulledValueProperties();
            UpdateUiDisplay(prop);
        }

        /// <summary>
        /// Writes prop into the controls with change events muted. Mixed markers put a control into
        /// its null state. Width and Pause are scaled back by 100 and 1000.
        /// </summary>
        private void UpdateUiDisplay(RzLayerEffectRippleProperties prop)
        {
            _SkipPropertyChangeEvents = true;

            // Pattern 
            if (!String.IsNullOrEmpty(prop.PatternId))
            {
                _SkipSelectorPatternEvents = true;

                selectorPattern.IsNullPropertyValue = false;
                selectorColorStops.IsNullPropertyValue = false;
                selectorColorStops.IsEnabled = !selectorColorStops.IsNullPropertyValue;
                selectorColor.IsNullPropertyValue = false;

                // For a custom pattern, the gradient saved in the file is loaded before the index
                // is chosen. The colour stops then copy it below.
                if (_DataFile != null && RzConverter.IsPatternCustom(prop.PatternId))
                    selectorPattern.ActiveGradient = RzUiHelper.ToGradient(_DataFile.CustomPattern);

                selectorPattern.SelectedIndex = RzUiHelper.ToPatternIndex(prop.PatternId);
                selectorColorStops.ActiveGradient = selectorPattern.ActiveGradient;
                selectorColorStops.IsEnabled = (selectorPattern.SelectedIndex != -1);

                _SkipSelectorPatternEvents = false;
            }
            else
            {
                selectorPattern.IsNullPropertyValue = true;
                selectorColorStops.IsNullPropertyValue = true;
                selectorColorStops.IsEnabled = !selectorColorStops.IsNullPropertyValue;
                selectorColor.IsNullPropertyValue = true;
            }



            // Speed 
            if (prop.Speed >= 0)
            {
                this.selectorSpeed.Value = prop.Speed;
            }
            else
            {
                this.selectorSpeed.IsNullPropertyValue = true;
            }

            // Width 
            if (prop.Width >= 0)
            {
                this.selectorWidth.Value = (prop.Width / 100);
            }
            else
            {
                this.selectorWidth.IsNullPropertyValue = true;
            }

            // Pause 
            if (prop.Pause >= 0)
            {
                // Reverses the ×1000 from GetCurrentUiValues, so a stored 2000 shows as 2.
                this.selectorPause.Value = (prop.Pause / 1000);
            }
            else
            {
                this.selectorPause.IsNullPropertyValue = true;
            }


            // Trigger 
            if (prop.Start != RzTriggerTypes.None)
            {
                this.selectorKeyPress.IsChecked = (prop.Start == RzTriggerTypes.Keypress);
                this.selectorAutomatic.IsChecked = !this.selectorKeyPress.IsChecked;
            }
            else
            {
                // Both options unchecked is how a missing or mixed trigger is shown.
                this.selectorKeyPress.IsChecked = false;
                this.selectorAutomatic.IsChecked = false;
            }


            // End 
            // Load the ui options for the appropriate selected trigger type 
            UpdateEndTypeOptions();

            // The call above makes NEVER visible first when the start is automatic, so SetEndType
            // can select it.
            if (prop.End.EndType != RzEndTypes.NONE)
            {
                RzUiHelper.SetEndType(this.selectorEnd, prop.End.EndType);
            }
            else
            {
                this.selectorEnd.SetNullPropertyValue();
            }

            // Called again because the end type was just set. A NEVER selected without an
            // automatic start falls back to END_AFTER.
            UpdateEndTypeOptions();


            // Times 
            this.selectorTimes.IsEnabled = (prop.End.EndType == RzEndTypes.END_AFTER);

            // A count of 0 or less shows as null. The merge uses 0 for counts that differ.
            if (prop.End.DoubleValue > 0)
            {
                this.selectorTimes.Value = (prop.End.DoubleValue);
            }
            else
            {
                this.selectorTimes.IsNullPropertyValue = true;
            }

            this.selectorColor.ColorValue = this.selectorColorStops.StopColorValue;

            _SkipPropertyChangeEvents = false;
        }

        /// <summary>
        /// Keypress is checked first; None is returned when neither option is checked.
        /// </summary>
        private RzTriggerTypes GetCurrentStartTrigger()
        {
            if (this.selectorKeyPress.IsChecked == true)
                return RzTriggerTypes.Keypress;

            if (this.selectorAutomatic.IsChecked == true)
                return RzTriggerTypes.Auto;

            return RzTriggerTypes.None;
        }

        public override void ApplyDefaultToSelections()
        {
            // The guard reads the host's selection count, but the loop walks _SelectedItems.
            if (this._RzWindowHost.SelectionManager.SelectedKeyItems.Count == 0)
                return;

            RzLayerEffectRippleProperties prop = RzLayerEffectRippleProperties.GetDefaults();
            // Every selected key moves into the file's group that matches the defaults.
            RzLayerEffectRippleProperties newGroup = _DataFile.GetGroup(prop) as RzLayerEffectRippleProperties;

            foreach (RzShape shape in this._SelectedItems)
            {
                newGroup.ConsumeKey(shape.KeyInfo);

                shape.IsShowingIndicator = true;
            }

            _DataFile.OrganizeGroupings();


            UpdateUiDisplay(newGroup);

        }

        private void btnClearEffect_Click(object sender, RoutedEventArgs e)
        {
            // Clearing is left to the host; nothing happens without one.
            if (_RzWindowHost != null)
                _RzWindowHost.ClearKeySettings();
        }
        #endregion
    }
}
