/*
 * Edits the starlight effect settings of the selected key shapes in one layer file, and shows the
 * combined settings of whatever keys are selected. Events from the pattern, colour-stop, colour,
 * duration and random selectors go through ApplyNewPattern or straight to
 * ApplyChangesToSelections. That path ends in OnApplyChangesToSelections, which copies each key's
 * group, overlays the UI values and hands the key to the group the data file returns. Selection
 * changes go the other way: OnUpdateDisplayedProperties merges the groups' values and
 * UpdateUiDisplay writes them into the controls. Two flags keep those programmatic control writes
 * from being fed back as user edits, so UpdateUiDisplay sets and clears them around its writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using AdvancedChromaConfigurator.UserControls;
using Ixtelin.ChromaCoreManager.Common;
using Ixtelin.ChromaCoreManager.Layers;

namespace AdvancedChromaConfigurator.LayerPanels
{
    public partial class RzStarlightLayerPanel : RzBaseLayerPanel
    {
        /// <summary>
        /// Set only by GeneratePanel, and null if the layer file is not a starlight file;
        /// ApplyNewPattern and selectorPattern_OnSelectedPatternChanged check for that before using
        /// it.
        /// </summary>
        private RzLayerFileStarlight _DataFile = null;
        /// <summary>
        /// True while the panel itself writes control values, during construction and in
        /// UpdateUiDisplay; handlers that would write back to the data file return early while it
        /// is set.
        /// </summary>
        private bool _SkipPropertyChangeEvents = false;
        /// <summary>
        /// Suppresses selectorPattern_OnSelectedPatternChanged while UpdateUiDisplay sets the
        /// pattern index and gradient, so loading a selection does not push the gradient into the
        /// colour stops or reapply it to the keys.
        /// </summary>
        private bool _SkipSelectorPatternEvents = false;


        public RzStarlightLayerPanel(RzLayerFile file)
            : base(file)
        {
            // Controls can raise change events while the XAML loads; the flag makes those handlers
            // return before _DataFile has even been assigned.
            _SkipPropertyChangeEvents = true;
            InitializeComponent();
            this.Background = System.Windows.Media.Brushes.Transparent; // let window's background to show through.
            _SkipPropertyChangeEvents = false;
        }

        public static RzStarlightLayerPanel GeneratePanel(IRzWindowHost host, RzLayerFile layerfile)
        {
            RzStarlightLayerPanel panel = new RzStarlightLayerPanel(layerfile);

            // The as-cast yields null for any other layer file type, and the handlers guard
            // against that.
            panel._DataFile = layerfile as RzLayerFileStarlight;
            panel.RzWindowHost = host;
            panel.Margin = new Thickness(0, 0, 0, 0);
            // NaN width and height let WPF size the panel from its content and container.
            panel.Width = double.NaN;
            panel.Height = double.NaN;

            RzLayerEffectStarlightProperties stgroup = RzLayerEffectStarlightProperties.GetDefaults();

            // Random starts checked only when the default mode is exactly 1.0, the same value
            // GetCurrentUiValues writes for a checked box.
            panel.selectorRandom.IsChecked = (stgroup.mode == 1.0) ? true : false;

            // The pattern list hides the wave entry and shows the ripple entry for this effect.
            panel.selectorPattern.ShowItem(RzUiHelper.ToPatternIndex(RzChromaDefaults.PATTERNID_WAVE), false);
            panel.selectorPattern.ShowItem(RzUiHelper.ToPatternIndex(RzChromaDefaults.PATTERNID_RIPPLE), true);

            return panel;
        }

        private void generic_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;   // prevent shape selection from the parent stackpanel, as the UI is being clicked here.
        }


        private void ApplyNewPattern()
        {
            // Without a starlight data file there is nowhere to store a custom pattern or groups.
            if (_DataFile == null) return;

            // The custom gradient is saved to the file even while property events are suppressed;
            // only the per-key apply below is skipped.
            if (selectorPattern.IsCustomPattern)
                _DataFile.CustomPattern = RzUiHelper.ToPatternItem(selectorPattern.ActiveGradient);

            if (_SkipPropertyChangeEvents) return;

            ApplyChangesToSelections();
        }

        private void presetColorSelector_OnColorValueChanged(object sender, EventArgs e)
        {
            // A preset pick is copied to the colour indicator and then to the selected gradient
            // stop, so the pattern holds the new colour before it is applied.
            selectorColor.ColorValue = selectorPresetColor.ColorValue;
            selectorColorStops.StopColorValue = selectorColor.ColorValue;

            ApplyNewPattern();
        }

        private void selectorColorStops_OnSelectedStopChanged(object sender, EventArgs e)
        {
            // Picking a different stop only updates the indicator and applies nothing to the keys;
            // the null check covers the event arriving before selectorColor exists.
            if (selectorColor != null) selectorColor.ColorValue = selectorColorStops.StopColorValue;
        }

        private void selectorColorStops_OnPatternChanged(object sender, EventArgs e)
        {
            // The edited gradient becomes the pattern selector's active gradient, so
            // ApplyNewPattern can store it as the custom pattern.
            selectorPattern.ActiveGradient = selectorColorStops.ActiveGradient;
            ApplyNewPattern();
        }

        private void colorIndicator_OnClick(object sender, EventArgs e)
        {
            // Opens the shared popup seeded with the current colour and preset index; the result
            // is read back in OnColorSelectorPopupHide.
            ShowColorSelectorPopup(selectorColor.ColorValue, selectorPresetColor.SelectedIndex, selectorColor);
        }

        public override void OnColorSelectorPopupHide()
        {
            // Closing the popup without changing the colour does nothing; otherwise the colour
            // goes to the indicator, the preset list and the selected stop, in that order, before
            // the pattern is reapplied.
            if (selectorColor.ColorValue != ColorSelectorPopup.ColorValue)
            {
                selectorColor.ColorValue = ColorSelectorPopup.ColorValue;
                selectorPresetColor.SelectedIndex = ColorSelectorPopup.SelectedPresetPaletteIndex;
                selectorColorStops.StopColorValue = selectorColor.ColorValue;
                ApplyNewPattern();
            }
        }

        private void selector_OnValueChanged(object sender, EventArgs e)
        {
            if (_SkipPropertyChangeEvents) return;

            ApplyChangesToSelections();
        }

        private void selectorStart_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (_SkipPropertyChangeEvents) return;


            _SkipPropertyChangeEvents = true;
            _SkipPropertyChangeEvents = false;

            ApplyChangesToSelections();
        }

        private void selectorPattern_OnSelectedPatternChanged(object sender, EventArgs e)
        {
            if (_SkipSelectorPatternEvents) return;

            // The colour-stop editor mirrors the chosen pattern's gradient; a SelectedIndex of -1
            // means no pattern is chosen, so the stops cannot be edited.
            selectorColorStops.ActiveGradient = selectorPattern.ActiveGradient;
            selectorColorStops.IsEnabled = selectorPattern.SelectedIndex != -1;

            if (_DataFile != null)
                ApplyChangesToSelections();
        }

        private void selectorRandom_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (_SkipPropertyChangeEvents) return;

            // Turning random on marks the pattern as null first, so GetCurrentUiValues then leaves
            // each key's existing pattern id untouched.
            UpdateUiBasedOnRandom();
            ApplyChangesToSelections();
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // SetToDefaults writes the defaults into the controls with events suppressed, so they
            // must be applied to the selected keys explicitly afterwards.
            SetToDefaults();
            ApplyChangesToSelections();
        }


        // This is called when any Ui property has been changed
        protected override void OnApplyChangesToSelections()
        {
            // Skipped while the panel is loading values into its controls, so a display refresh
            // never rewrites the keys.
            if (_SkipPropertyChangeEvents) return;

            if (_SelectedItems != null && _SelectedItems.Count > 0)
            {
                _DataFile.IsDirty = true;
                RzLayerEffectStarlightProperties grouptobeapplied = null;
                foreach (RzShape shape in _SelectedItems)
                {
                    RzLayerEffectStarlightProperties propertygroup = null;
                    // Each key starts from a copy of its current starlight group, or from defaults
                    // if it has none, so width, speed, pause, start and end carry over;
                    // GetCurrentUiValues overwrites only pattern, duration and mode.
                    RzLayerEffectStarlightProperties newgroup = shape.KeyInfo.ActiveGroup as RzLayerEffectStarlightProperties;
                    if (newgroup == null)
                    {
                        propertygroup = RzLayerEffectStarlightProperties.GetDefaults();
                    }
                    else
                    {
                        propertygroup = RzLayerEffectStarlightProperties.Clone(newgroup);
                    }
                    GetCurrentUiValues(propertygroup);

                    // The data file returns the group to use for these values, and ConsumeKey
                    // moves the key into it and shows its indicator; if no group comes back, the
                    // key is left as it was.
                    grouptobeapplied = _DataFile.GetGroup(propertygroup) as RzLayerEffectStarlightProperties;
                    if (grouptobeapplied != null)
                    {
                        grouptobeapplied.ConsumeKey(shape.KeyInfo);
                        shape.IsShowingIndicator = true;
                    }
                }
                // Regroups the file once, after all keys have moved.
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

        private void UpdateUiBasedOnRandom()
        {
            // IsChecked is a nullable bool, so only an explicit true counts as random.
            bool israndom = (selectorRandom.IsChecked == true);

            selectorPattern.IsEnabled = !israndom;
            // Random mode blanks and disables both the pattern and the stops; unchecking
            // re-enables only the pattern selector here.
            if (israndom)
            {
                selectorPattern.IsNullPropertyValue = true;
                selectorColorStops.IsNullPropertyValue = true;
                selectorColorStops.IsEnabled = false;
            }
        }


        private void GetCurrentUiValues(RzLayerEffectStarlightProperties activegroup)
        {

            // A pattern left in the null state, as in random mode or with a mixed selection, keeps
            // the group's existing pattern id.
            if (!selectorPattern.IsNullPropertyValue)
            {
                activegroup.PatternId = RzUiHelper.ToPatternId(selectorPattern.SelectedIndex);
                if (selectorPattern.IsCustomPattern)
                    _DataFile.CustomPattern = RzUiHelper.ToPatternItem(selectorPattern.ActiveGradient);
            }

            // Likewise, a null duration keeps the copied duration; otherwise the selector's index
            // is turned into a duration time.
            if (!selectorDuration.IsNullPropertyValue)
            {
                activegroup.Duration = RzChromaDefaults.GetDurationTime(selectorDuration.Value);
            }

            // Mode is always written: 1.0 for random and 0 otherwise, even for mixed selections.
            double r = 0;
            if (selectorRandom.IsChecked == true)
            {
                r = 1.0;
            }
            activegroup.mode = r;
        }

        // This is called when selection(s) has been made - with or without any selection
        protected override void OnUpdateDisplayedProperties(List<RzShape> selecteditems, List<RzLayerEffectProperties> groups, bool hasnullgroup, bool isselectionevent)
        {
            _SelectedItems = selecteditems;

            // With nothing selected, the panel shows nulled values and is disabled.
            if (_SelectedItems.Count == 0)
            {
                UpdateUiDisplay(RzLayerEffectStarlightProperties.GetNulledValueProperties());
                this.IsEnabled = false;
                return;
            }

            this.IsEnabled = true;

            RzLayerEffectStarlightProperties combinedproperty;

            // No groups, or any selected key without a group, shows the nulled properties;
            // otherwise groups[0] seeds the combined values and every other group blanks the
            // fields it disagrees on.
            if (groups.Count > 0)
            {
                if (hasnullgroup)
                {
                    combinedproperty = RzLayerEffectStarlightProperties.GetNulledValueProperties();
                }
                else
                {
                    combinedproperty = RzLayerEffectStarlightProperties.GetDefaults();
                    RzLayerEffectStarlightProperties basegroup = (RzLayerEffectStarlightProperties)groups[0];
                    combinedproperty.PatternId = basegroup.PatternId;
                    combinedproperty.Width = basegroup.Width;
                    combinedproperty.Speed = basegroup.Speed;
                    combinedproperty.Pause = basegroup.Pause;
                    combinedproperty.Start = basegroup.Start;
                    // A fresh EndProperty is built so that zeroing its DoubleValue below acts on
                    // the combined copy.
                    combinedproperty.End = new EndProperty(basegroup.End.EndType, basegroup.End.DoubleValue);
                    combinedproperty.Duration = basegroup.Duration;
                    combinedproperty.mode = basegroup.mode;

                    foreach (RzLayerEffectStarlightProperties group in groups)
                    {
                        if (group != basegroup)
                        {
                            // The mismatch markers are an empty pattern id, -1 for numbers and
                            // None for start; for example, speeds 5 and 8 give a combined speed of
                            // -1, and UpdateUiDisplay treats an empty pattern id as unset.
                            if (combinedproperty.PatternId != group.PatternId) combinedproperty.PatternId = "";
                            if (combinedproperty.Width != group.Width) combinedproperty.Width = -1;
                            if (combinedproperty.Speed != group.Speed) combinedproperty.Speed = -1;
                            if (combinedproperty.Pause != group.Pause) combinedproperty.Pause = -1;
                            if (combinedproperty.Start != group.Start) combinedproperty.Start = RzTriggerTypes.None;
                            // If the end types differ, both type and value are reset; if only the
                            // values differ, just the value is zeroed.
                            if (combinedproperty.End.EndType != group.End.EndType)
                            {
                                combinedproperty.End = new EndProperty(RzEndTypes.NONE, 0.0);
                            }
                            else
                            if (combinedproperty.End.DoubleValue != group.End.DoubleValue) combinedproperty.End.DoubleValue = 0.0;
                            // A -1 duration fails the > 0 test in UpdateUiDisplay, so the duration
                            // selector stays where it was; a -1 mode is not 1, so random shows
                            // unchecked.
                            if (combinedproperty.Duration != group.Duration) combinedproperty.Duration = -1;
                            if (combinedproperty.mode != group.mode) combinedproperty.mode = -1;

                        }
                    }
                }
            }
            else
            {
                combinedproperty = RzLayerEffectStarlightProperties.GetNulledValueProperties();
            }

            UpdateUiDisplay(combinedproperty);
        }

        public override void SetToDefaults()
        {
            base.SetToDefaults();
            RzLayerEffectStarlightProperties defaults = RzLayerEffectStarlightProperties.GetDefaults();
            UpdateUiDisplay(defaults);
        }

        public override void SetToNullProperties()
        {
            base.SetToNullProperties();
            RzLayerEffectStarlightProperties defaults = RzLayerEffectStarlightProperties.GetNulledValueProperties();
            UpdateUiDisplay(defaults);
        }

        private void UpdateUiDisplay(RzLayerEffectStarlightProperties prop)
        {
            // Both flags are set while the controls are written, so their change handlers do not
            // apply the values back to the keys.
            _SkipPropertyChangeEvents = true;

            if (!String.IsNullOrEmpty(prop.PatternId))
            {
                _SkipSelectorPatternEvents = true;
                selectorPattern.IsNullPropertyValue = false;
                selectorColorStops.IsNullPropertyValue = false;
                selectorColorStops.IsEnabled = !selectorColorStops.IsNullPropertyValue;
                selectorColor.IsNullPropertyValue = false;
                // For a custom pattern id, the gradient stored in the data file is loaded before
                // the index is selected, so the selector shows that gradient.
                if (_DataFile != null && RzConverter.IsPatternCustom(prop.PatternId))
                    selectorPattern.ActiveGradient = RzUiHelper.ToGradient(_DataFile.CustomPattern);

                selectorPattern.SelectedIndex = RzUiHelper.ToPatternIndex(prop.PatternId);
                selectorColorStops.ActiveGradient = selectorPattern.ActiveGradient;
                // A -1 from ToPatternIndex leaves the colour stops disabled.
                selectorColorStops.IsEnabled = selectorPattern.SelectedIndex != -1;
                _SkipSelectorPatternEvents = false;
            }
            else
            {
                selectorPattern.IsNullPropertyValue = true;
                selectorColorStops.IsNullPropertyValue = true;
                selectorColorStops.IsEnabled = !selectorColorStops.IsNullPropertyValue;
                selectorColor.IsNullPropertyValue = true;
            }
            // Only positive durations move the selector; the -1 from a mixed selection leaves it
            // where it was.
            if (prop.Duration > 0)
            {
                selectorDuration.Value = RzChromaDefaults.GetDurationIndex(Convert.ToInt32(prop.Duration));
            }
            // The colour indicator takes the colour of the currently selected stop.
            selectorColor.ColorValue = selectorColorStops.StopColorValue;
            double r = prop.mode;
            // Only a mode of exactly 1 counts as random; both 0 and the -1 mismatch marker uncheck
            // it.
            if (r == 1)
            {
                selectorRandom.IsChecked = true;
            }
            else
            {
                selectorRandom.IsChecked = false;
            }
            // This runs while events are still suppressed, so random mode's blanking of the
            // pattern controls is not applied back to the keys.
            UpdateUiBasedOnRandom();

            _SkipPropertyChangeEvents = false;
        }

        private RzTriggerTypes GetCurrentStartTrigger()
        {
            return RzTriggerTypes.None;
        }

        public override void ApplyDefaultToSelections()
        {
            // Does nothing with no selected keys; otherwise the selected keys join the group
            // returned for the default properties, and the controls show that group.
            if (_RzWindowHost.SelectionManager.SelectedKeyItems.Count == 0) return;

            RzLayerEffectStarlightProperties defaultgroup = RzLayerEffectStarlightProperties.GetDefaults();
            RzLayerEffectStarlightProperties addedgroup = _DataFile.GetGroup(defaultgroup) as RzLayerEffectStarlightProperties;
            foreach (RzShape shape in _SelectedItems)
            {
                addedgroup.ConsumeKey(shape.KeyInfo);
                shape.IsShowingIndicator = true;
            }
            _DataFile.OrganizeGroupings();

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
