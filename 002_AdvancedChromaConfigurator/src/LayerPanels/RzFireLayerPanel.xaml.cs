using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using AdvancedChromaConfigurator.UserControls;
using Ixtelin.ChromaCoreManager.Common;
using Ixtelin.ChromaCoreManager.Layers;

namespace AdvancedChromaConfigurator.LayerPanels
{
    /// <summary>
    /// Interaction logic for RzFireLayerPanel.xaml
    /// </summary>
    public partial class RzFireLayerPanel : RzBaseLayerPanel
    {
        /// <summary>
        /// Set by GeneratePanel. It stays null when the layer file is not an RzLayerFileFire, and
        /// ApplyNewPattern then applies nothing.
        /// </summary>
        RzLayerFileFire _DataFile = null;

        RzColorIndicator _ActiveIndicator = null;

        /// <summary>
        /// Raised whenever code, not the user, is setting control values. Every change handler
        /// checks it first, so syncing the UI never writes back into the layer groups.
        /// </summary>
        bool _SkipPropertyChangeEvents = false;
        
        public RzFireLayerPanel(RzLayerFile file) : base(file)
        {
            InitializeComponent();

            this.Background = Brushes.Transparent;

            RzUiHelper.PopulateWithEndTypes(selectorEnd);

            // An indicator is active from the start, so color edits made before any indicator
            // click still have a target.
            _ActiveIndicator = selectorFirst;
            selectorFirst.IsSelected = true;
        }

        /// <summary>
        /// Panels must be created here. The constructor does not set _DataFile or the host, and the
        /// apply paths dereference both.
        /// </summary>
        public static RzFireLayerPanel GeneratePanel(IRzWindowHost host, RzLayerFile layerfile)
        {
            RzFireLayerPanel panel = new RzFireLayerPanel(layerfile);
            panel._DataFile = layerfile as RzLayerFileFire;

            panel.RzWindowHost = host;

            RzLayerEffectFireProperties.GetDefaults();

            // Fallback values for the duration and times controls. Without them a null numeric
            // control could never receive a user value (see GetCurrentUiValues).
            panel.selectorDuration.DefaultValue = RzDuration.Medium;
            panel.selectorTimes.DefaultValue = 1.0;

            return panel;
        }

        /// <summary>
        /// Based on checkbox status, sets up controls accordingly
        /// </summary>
        private void UpdateUiBasedOnRandom()
        {
            //true when the box is checked AND has a value
            bool israndom = selectorRandom.IsChecked.GetValueOrDefault() && selectorRandom.IsChecked.HasValue;

            //set random state of the color indicators so they display accordingly
            selectorFirst.IsRandom = israndom;
            selectorFirst.IsEnabled = !israndom;
            selectorSecond.IsRandom = israndom;
            selectorSecond.IsEnabled = !israndom;

            selectorColorPicker.IsEnabled = !israndom;
            selectorPresetColor.IsEnabled = !israndom;
            selectorRgb.IsEnabled = !israndom;
        }

        /// <summary>
        /// Click event for the Reset button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Defaults go into the controls first, because ApplyChangesToSelections reads the
            // controls, not the defaults object.
            SetToDefaults();
            ApplyChangesToSelections();
        }

        /// <summary>
        /// Event handler for the RGB indicator controls raising the ColorValueChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectorRgb_OnColorValueChanged(object sender, EventArgs e)
        {
            // Without this guard, UpdateUiDisplay setting selectorRgb would recolor the active
            // indicator and reapply during a sync.
            if (_SkipPropertyChangeEvents)
                return;

            if (_ActiveIndicator != null)
            {
                //set luminosity to 0.5, or neutral
                selectorColorPicker.LuminosityValue = 0.50;
                //show the same color on the color picker control
                selectorColorPicker.ColorValue = selectorRgb.ColorValue;
                //change the color of the active selected indicator control
                _ActiveIndicator.ColorValue = selectorRgb.ColorValue;

                ApplyChangesToSelections();
            }
        } 

        /// <summary>
        /// Event handler for the PresetColor Control raising the ColorValueChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectorPresetColor_OnColorValueChanged(object sender, EventArgs e)
        {                         
            //set luminosity to 0.5, or neutral
            selectorColorPicker.LuminosityValue = 0.50;
            //show the same color on the color picker control
            selectorColorPicker.ColorValue = selectorPresetColor.ColorValue;

            //change the color of the active selected indicator control
            if (_ActiveIndicator != null)
            {   
                // The RGB control is updated here, so its own handler fires as well. The order of
                // the two handlers decides which of them applies first.
                _ActiveIndicator.ColorValue = selectorPresetColor.ColorValue;
                selectorRgb.ColorValue = _ActiveIndicator.ColorValue;
            }

            // Only this path and the color picker path go through ApplyNewPattern, which skips
            // applying when _DataFile is null.
            ApplyNewPattern();
        }

        /// <summary>
        /// Event handler for the ColorPickerWithLuminosity Control raising the ColorValueChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectorColorPicker_OnColorValueChanged(object sender, EventArgs e)
        {
            if (_ActiveIndicator != null)
            {
                //change the color of the active selected indicator control
                _ActiveIndicator.ColorValue = selectorColorPicker.ColorValue;
                selectorRgb.ColorValue = _ActiveIndicator.ColorValue;

                ApplyNewPattern();
            }
        }

        /// <summary>
        /// Event handler for the color indicator raising the Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectorColor_OnClick(object sender, EventArgs e)
        {
            // The sender must be an RzColorIndicator. Any other sender throws a
            // NullReferenceException at IsSelected.
            RzColorIndicator indicator = sender as RzColorIndicator;

            //clear the active selected status from the other buttons and deselect them
            selectorFirst.IsSelected = false;
            selectorSecond.IsSelected = false;

            //indicate this one is selected and set the reference pointer to this button object
            indicator.IsSelected = true;
            _ActiveIndicator = indicator;

            // The sync below must not apply anything. Picking an indicator only changes which
            // color is being edited.
            _SkipPropertyChangeEvents = true;

            //update the color controls to match the selected color
            selectorColorPicker.LuminosityValue = 0.50;
            selectorColorPicker.ColorValue = _ActiveIndicator.ColorValue;
            selectorRgb.ColorValue = _ActiveIndicator.ColorValue; 

            // The random checkbox follows the clicked indicator, so each indicator can show its
            // own random state.
            selectorRandom.IsChecked = _ActiveIndicator.IsRandom;

            UpdateUiBasedOnRandom();

            _SkipPropertyChangeEvents = false;
        }

        /// <summary>
        /// Event handler for the Random checkbox changing state 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectorRandom_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // The skip check comes first. Otherwise the random box change from
            // selectorColor_OnClick would apply to the keys.
            if (_SkipPropertyChangeEvents)
                return;

            UpdateUiBasedOnRandom();

            ApplyChangesToSelections();
        }

        /// <summary>
        /// Event handler for most controls triggering when a new value is applied
        /// For the duration, start trigger, and end value controls
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selector_OnValueChanged(object sender, EventArgs e)
        {
             if (_SkipPropertyChangeEvents)
                return;

            ApplyChangesToSelections();
        }

        /// <summary>
        /// Updates the End Options when the trigger property gets changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selector_CheckedChanged(object sender, RoutedEventArgs e)
        {
             if (_SkipPropertyChangeEvents)
                return;

            // UpdateEndTypeOptions can change the end type selection. The flag keeps that change
            // from triggering its own apply, and one apply then runs below with the flag cleared.
            _SkipPropertyChangeEvents = true;

            UpdateEndTypeOptions();

            _SkipPropertyChangeEvents = false;
            ApplyChangesToSelections();
        }

        /// <summary>
        /// Event handler for the end type combobox selecting a new item
        /// The number of times selector is enabled based on the end type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectorEnd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (selectorTimes == null)  //used because it gets called in the constructor via initialize
                return;

            //enable the times buttons only if the end type is for a specific number of times/iterations
            RzEndTypes endtype = RzUiHelper.GetEndType(selectorEnd);
            // The times selector is enabled only for END_AFTER. For every other end type it is
            // shown but cannot be edited.
            selectorTimes.IsEnabled = endtype == RzEndTypes.END_AFTER;

            // A newly enabled times box is taken out of its null state. Otherwise its value would
            // be skipped when the group is built.
            if (selectorTimes.IsEnabled && selectorTimes.IsNullPropertyValue)
            {
                selectorTimes.IsNullPropertyValue = false;
            }

            // The enable state is updated before this check, so it stays right even while code is
            // syncing the panel.
            if (_SkipPropertyChangeEvents)
                return;

            ApplyChangesToSelections();
        }

        private void ApplyNewPattern()
        {
            if (_DataFile != null)
            {   
                if(_SkipPropertyChangeEvents)
                    return;

                ApplyChangesToSelections();
            }
        }

        /// <summary>
        /// Called by the layer management UI, to set the control states to match user settings
        /// This function resets the values the user has set back to factory defaults
        /// Could have used state objects as well 
        /// </summary>
        public override void SetToDefaults()
        {
            // The base reset runs first, then the controls are filled from the fire defaults.
            base.SetToDefaults();            

            RzLayerEffectFireProperties defaults = RzLayerEffectFireProperties.GetDefaults();
            UpdateUiDisplay(defaults);
        }

        /// <summary>
        /// Resets the panel values to NULL values - because there is a specific definition for null values
        /// in this application, I created this function to make this panel follow that standard
        /// </summary>
        public override void SetToNullProperties()
        {
            base.SetToNullProperties();

            RzLayerEffectFireProperties nulled = RzLayerEffectFireProperties.GetNulledValueProperties();
            UpdateUiDisplay(nulled);
        }

        /// <summary>
        /// Applies what the UI Controls are currently set to to a layer group based on the selected item(s)
        /// When the current layer group doesnt match the selections, a new layer group will be made
        /// </summary>
        protected override void OnApplyChangesToSelections()
        {
            // This guard also covers apply calls that arrive from the base class or from reset
            // while a sync is in progress.
            if (_SkipPropertyChangeEvents)
                return;

            RzLayerEffectFireProperties activegroup;
            RzLayerEffectFireProperties groupForShapes = null;

            if (_SelectedItems != null && _SelectedItems.Count > 0)
            {
                // The file is marked dirty as soon as any key is selected, even if no key's group
                // ends up changing.
                _DataFile.IsDirty = true;

                foreach (RzShape shape in _SelectedItems)
                {
                    activegroup = null;

                    //we don't create a matching layer group just to see if there is one
                    //until we are certain we need one created, which happens later on inside GetGroup                  
                    RzLayerEffectFireProperties currentgroup = shape.KeyInfo.ActiveGroup as RzLayerEffectFireProperties;

                    if (currentgroup == null)
                    {
                        //if current isnt properly set, default to full brightness (its a key selection event), or clone the existing active group
                        activegroup = RzLayerEffectFireProperties.GetDefaults();
                    }
                    else
                    {
                        // A clone is edited rather than the current group, because other keys may
                        // share that group.
                        activegroup = RzLayerEffectFireProperties.Clone(currentgroup);
                    }

                    //fill the layer group with the settings from the UI
                    GetCurrentUiValues(activegroup);
                    //find the correct group if it exists, based on the current prop group and the settings from the ui, 
                    //or create one if one doesnt already exist with the desired settings
                    groupForShapes = _DataFile.GetGroup(activegroup) as RzLayerEffectFireProperties;
                    // When GetGroup returns null, the key stays in its current group and its
                    // indicator is left as it was.
                    if (groupForShapes != null)
                    {
                        groupForShapes.ConsumeKey(shape.KeyInfo);
                        shape.IsShowingIndicator = true; //update the indicator display
                    }
                }

                // Runs once, after every key has been moved into its new group.
                _DataFile.OrganizeGroupings();
                // groupForShapes is the group of the last key handled. It is non-null if that last
                // key got a group.
                if (groupForShapes != null)
                {
                    // The first apply after selecting keys that had no group shows the resulting
                    // group directly. The flag is then cleared so later applies merge normally.
                    if (_IsAllNullGroupSelection)
                    {
                        UpdateUiDisplay(groupForShapes);
                        _IsAllNullGroupSelection = false;
                        return;
                    }

                    // Distinct groups across the selection, in selection order. Keys with no group
                    // are left out.
                    var groups = new List<RzLayerEffectProperties>();

                    foreach (RzShape shape in _SelectedItems)
                    {
                        if (shape.KeyInfo.ActiveGroup != null)
                        {
                            if (!groups.Contains(shape.KeyInfo.ActiveGroup))
                            {
                                groups.Add(shape.KeyInfo.ActiveGroup);
                            }
                        }
                    }

                    // A single group can be shown as it is. Two or more groups are merged so that
                    // only the fields they share are shown.
                    if (groups.Count > 1)
                    {
                        // The merge starts from a copy of the first group. Each field that any
                        // other group disagrees on is then marked as mixed.
                        RzLayerEffectFireProperties aggregateFieldValues = RzLayerEffectFireProperties.GetDefaults();
                        RzLayerEffectFireProperties firstItem = (RzLayerEffectFireProperties)groups[0];
                        aggregateFieldValues.IsRandom.IsNullPropertyValue = firstItem.IsRandom.IsNullPropertyValue;
                        aggregateFieldValues.IsRandom.Value = firstItem.IsRandom.Value;
                        aggregateFieldValues.Color1.Copy(firstItem.Color1);
                        aggregateFieldValues.Color2.Copy(firstItem.Color2);
                        aggregateFieldValues.Duration = firstItem.Duration;
                        aggregateFieldValues.Start = firstItem.Start;
                        aggregateFieldValues.End = new EndProperty(firstItem.End.EndType, firstItem.End.DoubleValue);

                        foreach (RzLayerEffectFireProperties effect in groups)
                        {
                            if (effect == firstItem) continue;

                            if (!aggregateFieldValues.Color1.Equals(effect.Color1))
                            {
                                aggregateFieldValues.Color1.IsNullPropertyValue = true;
                            }
                            if (!aggregateFieldValues.Color2.Equals(effect.Color2))
                            {
                                aggregateFieldValues.Color2.IsNullPropertyValue = true;
                            }
                            if (!aggregateFieldValues.IsRandom.Equals(effect.IsRandom))
                            {
                                aggregateFieldValues.IsRandom.IsNullPropertyValue = true;
                            }
                            // -1 marks a mixed duration. UpdateUiDisplay shows any negative
                            // duration as null.
                            if (aggregateFieldValues.Duration != effect.Duration)
                            {
                                aggregateFieldValues.Duration = -1;
                            }
                            if (aggregateFieldValues.Start != effect.Start)
                            {
                                aggregateFieldValues.Start = RzTriggerTypes.None;
                            }
                            // When end types differ, the whole end is cleared to NONE with 0. When
                            // only the counts differ, the type is kept and the count becomes 0,
                            // which UpdateUiDisplay shows as null.
                            if (aggregateFieldValues.End.EndType != effect.End.EndType)
                            {
                                aggregateFieldValues.End = new EndProperty(RzEndTypes.NONE, 0);
                            }
                            else if (aggregateFieldValues.End.DoubleValue != effect.End.DoubleValue)
                            {
                                aggregateFieldValues.End.DoubleValue = 0;
                            }
                        }
                        UpdateUiDisplay(aggregateFieldValues);
                    }
                    else
                    {
                        UpdateUiDisplay(groupForShapes);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the specifed object properties to match the value set by the layer panel ui
        /// </summary>
        /// <param name="activegroup"></param>
        private void GetCurrentUiValues(RzLayerEffectFireProperties activegroup)
        {
            //The Null Property checking are to make sure there was even a value set in the controls
            //that relate to a particular value, the number value controls get a default when null, 
            //without a usable default, those controls would never be able to get a value set by the user.
            //for this to work, I'm overriding the originally set properties... 
            //the same occurs for the other controls that have defaults, like the start trigger, end value, and duration
            if (!selectorFirst.IsNullPropertyValue)
            {
                activegroup.Color1 = RzUiHelper.ToRgbItem(selectorFirst.ColorValue, false);
            }

            if (!selectorSecond.IsNullPropertyValue)
            {
                activegroup.Color2 = RzUiHelper.ToRgbItem(selectorSecond.ColorValue, false);
            }

            if (!selectorRandom.IsNullPropertyValue())
            {
                activegroup.IsRandom.IsNullPropertyValue = false;
                //true when the box is checked AND has a value
                activegroup.IsRandom.Value = selectorRandom.IsChecked.GetValueOrDefault() && selectorRandom.IsChecked.HasValue;
            }

            if (!selectorDuration.IsNullPropertyValue)
            {
                // The UI duration maps to fixed values: Short is 6000, Long is 28000, and anything
                // else is 14000. UpdateUiDisplay maps them back by exact match, so both places
                // must change together.
                if (selectorDuration.Value == RzDuration.Short)
                {
                    activegroup.Duration = 6000;
                }
                else if (selectorDuration.Value == RzDuration.Long)
                {
                    activegroup.Duration = 28000;
                }
                else
                {
                    activegroup.Duration = 14000;
                }
            }
            
            // Read once here, so both the check and the assignment use the same trigger.
            RzTriggerTypes tt = GetCurrentStartTrigger();
            //keep the prop objects own start trigger type if this is null
            if (tt != RzTriggerTypes.None)
            {   
                activegroup.Start = tt;
            }

            // A null end selector leaves the group's end type as it was.
            if (!selectorEnd.IsNullPropertyValue())
            {
                activegroup.End.EndType = RzUiHelper.GetEndType(selectorEnd);
            }

            // The count is copied whatever the end type, so a non-null times box always overwrites
            // the group's count.
            if (!selectorTimes.IsNullPropertyValue)
            {
                activegroup.End.DoubleValue = selectorTimes.Value;
            }

            if (!selectorTimes.IsNullPropertyValue)
            {
                activegroup.End.DoubleValue = selectorTimes.Value;
            }
        }

        /// <summary>
        /// get the trigger type option from the ui
        /// </summary>
        /// <returns></returns>
        private RzTriggerTypes GetCurrentStartTrigger()
        {
            // Keypress takes precedence over automatic when both radios are checked.
            if (selectorKeyPress.IsChecked.GetValueOrDefault() && selectorKeyPress.IsChecked.HasValue)
            {
                return RzTriggerTypes.Keypress;
            }
            else if (selectorAutomatic.IsChecked.GetValueOrDefault() && selectorAutomatic.IsChecked.HasValue)
            {
                return RzTriggerTypes.Auto;
            }

            return RzTriggerTypes.None;
        }

        /// <summary>
        /// Set the end type combobox's options to match the start trigger - keypress can have an until keyrelease option
        /// </summary>
        private void UpdateEndTypeOptions()
        {
            if (selectorKeyPress.IsChecked.GetValueOrDefault() && selectorKeyPress.IsChecked.HasValue)
            {
                ComboBoxItem item = RzUiHelper.GetEndTypeItem(selectorEnd, RzEndTypes.KEYPRESS);
                if (item != null)
                {
                    item.Visibility = Visibility.Visible;
                }
                
            }
            else
            {
                // Hiding KEYPRESS while it is selected would leave an option selected that cannot
                // be seen, so the end type falls back to END_AFTER.
                ComboBoxItem item = RzUiHelper.GetEndTypeItem(selectorEnd, RzEndTypes.KEYPRESS);
                if (item != null)
                {
                    item.Visibility = Visibility.Collapsed;
                    if (item.IsSelected)
                    {
                        RzUiHelper.SetEndType(selectorEnd, RzEndTypes.END_AFTER);
                    }
                }
            }
        }

        /// <summary>
        ///  Called by the layer panel base class when layer settings should reflect the current selection
        /// </summary>
        /// <param name="selecteditems">all currently selected shapes</param>
        /// <param name="groups">all groups relating to the selected shapes</param>
        protected override void OnUpdateDisplayedProperties(List<RzShape> selecteditems, List<RzLayerEffectProperties> groups, bool hasnullgroup, bool isselectionevent)
        {
            // The selection is stored first, because the apply path iterates _SelectedItems.
            _SelectedItems = selecteditems;

            // With nothing selected, every control shows null and the panel is disabled until keys
            // are selected again.
            if (_SelectedItems.Count == 0)
            {
                //when theres nothing selected
                RzLayerEffectFireProperties prop = RzLayerEffectFireProperties.GetNulledValueProperties();
                UpdateUiDisplay(prop);

                this.IsEnabled = false;
                return;
            }
            else
            {
                this.IsEnabled = true;
            }

            RzLayerEffectFireProperties activegroup;

            // groups has no entries when none of the selected keys has a fire group. Then every
            // field shows as null.
            if (groups.Count > 0)
            {
                //retrieve the active group on various shapes

                if (hasnullgroup)
                {
                    // If any selected key has no group, every field is shown as null rather than
                    // merging only the keys that have groups.
                    activegroup = RzLayerEffectFireProperties.GetNulledValueProperties();
                }
                else
                {                    
                    activegroup = RzLayerEffectFireProperties.GetDefaults();

                    //find properties that arent shared and null them
                    RzLayerEffectFireProperties first = (RzLayerEffectFireProperties)groups[0]; //should be safe because count must be > 0 at this point

                    activegroup.IsRandom.IsNullPropertyValue = first.IsRandom.IsNullPropertyValue;
                    activegroup.IsRandom.Value = first.IsRandom.Value;

                    activegroup.Color1.Copy(first.Color1);
                    activegroup.Color2.Copy(first.Color2);
                    activegroup.Duration = first.Duration;
                    activegroup.Start = first.Start;
                    activegroup.End = new EndProperty(first.End.EndType, first.End.DoubleValue);

                    // Uses the same merge rules as OnApplyChangesToSelections: differing colors or
                    // random flag become null, Duration -1, Start None, End NONE or count 0.
                    foreach (RzLayerEffectFireProperties group in groups)
                    {
                        if (group == first) continue;

                        if (!activegroup.IsRandom.Equals(group.IsRandom))
                        {
                            activegroup.IsRandom.IsNullPropertyValue = true;
                        }
                        if (!activegroup.Color1.Equals(group.Color1))
                        {
                            activegroup.Color1.IsNullPropertyValue = true;
                        }
                        if (!activegroup.Color2.Equals(group.Color2))
                        {
                            activegroup.Color2.IsNullPropertyValue = true;
                        }
                        if (activegroup.Duration != group.Duration)
                        {
                            activegroup.Duration = -1;
                        }
                        if (activegroup.Start != group.Start)
                        {
                            activegroup.Start = RzTriggerTypes.None;
                        }
                        if (activegroup.End.EndType != group.End.EndType)
                        {
                            activegroup.End = new EndProperty(RzEndTypes.NONE, 0);
                        }
                        else if (activegroup.End.DoubleValue != group.End.DoubleValue)
                        {
                            activegroup.End.DoubleValue = 0;
                        }
                    }
                }                
            }
            else
            {
                //set to null props
                activegroup = RzLayerEffectFireProperties.GetNulledValueProperties();
            }

            UpdateUiDisplay(activegroup);
        }

        /// <summary>
        /// Sets all the controls on the panel to match the prop object
        /// </summary>
        /// <param name="prop"></param>
        private void UpdateUiDisplay(RzLayerEffectFireProperties prop)
        {   
            // Every control write below happens with change handlers suppressed, so showing a
            // group never edits it.
            _SkipPropertyChangeEvents = true;

            if (!prop.IsRandom.IsNullPropertyValue)
            {
                selectorRandom.IsChecked = prop.IsRandom.Value;
            }
            else
            {
                selectorRandom.SetNullPropertyValue();
            }
 
            if (!prop.Color1.IsNullPropertyValue)
            {
                selectorFirst.ColorValue = RzUiHelper.ToColor(prop.Color1);
                // The random look comes from prop, even when IsRandom itself is null. That null
                // state gives the default value of Value.
                selectorFirst.IsRandom = prop.IsRandom.Value;
            }
            else
            {
                // Lime is only a placeholder color. IsNullPropertyValue is what marks the
                // indicator as having no value.
                selectorFirst.ColorValue = Colors.Lime;
                selectorFirst.IsNullPropertyValue = true;
            }

            if (!prop.Color2.IsNullPropertyValue)
            {
                selectorSecond.ColorValue = RzUiHelper.ToColor(prop.Color2);
                selectorSecond.IsRandom = prop.IsRandom.Value;
            }
            else
            {
                selectorSecond.ColorValue = Colors.Lime;
                selectorSecond.IsNullPropertyValue = true;
            }

            // Falls back to the first indicator, so the RGB sync below always has a source.
            if (_ActiveIndicator == null)
            {
                _ActiveIndicator = selectorFirst;
                selectorSecond.IsSelected = false;
                _ActiveIndicator.IsSelected = true;
            }

            // The RGB control copies the active indicator's null state. A mixed color therefore
            // leaves the RGB entry empty.
            selectorRgb.IsNullPropertyValue = _ActiveIndicator.IsNullPropertyValue;
            if (!selectorRgb.IsNullPropertyValue)
            {
                selectorRgb.ColorValue = _ActiveIndicator.ColorValue;
            }
            

            // Runs after the random box and the indicators are set, because it reads both.
            UpdateUiBasedOnRandom();

            if (prop.Duration >= 0)
            {
                RzDuration dura = RzDuration.Medium;

                double d = prop.Duration;
                // Exact matches only. 6000 shows Short, 28000 shows Long, and any other value,
                // including 14000, shows Medium.
                if (d == 6000)
                    dura = RzDuration.Short;
                else if (d == 28000)
                    dura = RzDuration.Long;
                else
                    dura = RzDuration.Medium;

                selectorDuration.Value = dura;
            }
            else
            {
                selectorDuration.IsNullPropertyValue = true;
            }

            // None, which is also the mixed marker, clears both trigger radios.
            if (prop.Start != RzTriggerTypes.None)
            {
                selectorKeyPress.IsChecked = prop.Start == RzTriggerTypes.Keypress;
                // Automatic is checked exactly when keypress is not, so one of the two is always
                // set here.
                selectorAutomatic.IsChecked = !selectorKeyPress.IsChecked;
            }
            else
            {
                selectorKeyPress.IsChecked = false;
                selectorAutomatic.IsChecked = false;
            }

            if (prop.End.EndType != RzEndTypes.NONE)
            {
                RzUiHelper.SetEndType(selectorEnd, prop.End.EndType);
            }
            else
            {
                // An index of -1 leaves the end combobox with no selection, which is its null
                // state.
                selectorEnd.SelectedIndex = -1;
            }

            // Must run after the end type is set, so a KEYPRESS end shown with a non-keypress
            // trigger is replaced by END_AFTER.
            UpdateEndTypeOptions();

            if (prop.End.EndType != RzEndTypes.NONE)
            {
                RzUiHelper.SetEndType(selectorEnd, prop.End.EndType);
                selectorTimes.Value = prop.End.DoubleValue;
            }
            else
            {
                selectorTimes.IsNullPropertyValue = true;
            }

            // This matches the rule in selectorEnd_SelectionChanged: the count can be edited only
            // for END_AFTER.
            selectorTimes.IsEnabled = prop.End.EndType == RzEndTypes.END_AFTER;

            // A count of 0 or less, which includes the mixed marker 0, shows as null even when the
            // block above set a value.
            if (prop.End.DoubleValue > 0)
            {
                selectorTimes.Value = prop.End.DoubleValue;
            }
            else
            {
                selectorTimes.IsNullPropertyValue = true;
            }           


            // From here on, control changes are treated as user edits again.
            _SkipPropertyChangeEvents = false;
        }

        /// <summary>
        /// Only sets the defaults of the settings to the selected shapes - it doesnt reset the UI controls, they stay as they are.
        /// </summary>
        public override void ApplyDefaultToSelections()
        {
            // The early exit checks the host's selected key items, but the loop below walks
            // _SelectedItems.
            if (_RzWindowHost.SelectionManager.SelectedKeyItems.Count == 0)
                return;

            RzLayerEffectFireProperties activegroup = RzLayerEffectFireProperties.GetDefaults();
            RzLayerEffectFireProperties groupForShapes = _DataFile.GetGroup(activegroup) as RzLayerEffectFireProperties;

            foreach (RzShape shape in _SelectedItems)
            {
                // Keys with the effect disabled keep their current group.
                if (shape.IsEffectEnabled)
                {
                    groupForShapes.ConsumeKey(shape.KeyInfo);
                    shape.IsShowingIndicator = true;
                }
            }

            _DataFile.OrganizeGroupings();

            // The UI shows the defaults group itself, even when some selected keys were skipped
            // above.
            UpdateUiDisplay(groupForShapes);
        }

        private void btnClearEffect_Click(object sender, RoutedEventArgs e)
        {
            // Clearing is done by the host. Without a host, the click does nothing.
            if (_RzWindowHost != null)
            {
                _RzWindowHost.ClearKeySettings();
            }
        }
    }
}
