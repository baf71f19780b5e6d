/*
 * Edits the breathing effect's two colors, random mode, duration, start trigger and end condition
 * for the selected keys. Incoming selections are merged into one display: fields on which the
 * selected groups disagree are shown as null (mixed) markers. A user edit reads every non-null
 * control into a copy of each shape's group and moves the shape's key into the matching group of
 * the layer file. The _SkipPropertyChangeEvents flag is raised while code fills the controls, so
 * handlers fired by that work don't start another apply pass.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using AdvancedChromaConfigurator.UserControls;
using Ixtelin.ChromaCoreManager.Common;
using Ixtelin.ChromaCoreManager.Layers;
using System.Windows;
using System.Windows.Media;

namespace AdvancedChromaConfigurator.LayerPanels
{
	/// <summary>
	/// Interaction logic for RzBreathingLayerPanel.xaml
	/// </summary>
	public partial class RzBreathingLayerPanel
	{
		private RzLayerFileBreathing _DataFile;

		/// <summary>
		/// The color indicator (first or second color) that the RGB, preset and picker controls
		/// currently edit.
		/// </summary>
		private RzColorIndicator _ActiveIndicator;

		/// <summary>
		/// While true, change handlers return without applying, so filling the controls from data
		/// is never written back as a user edit.
		/// </summary>
		private bool _SkipPropertyChangeEvents;

		public RzBreathingLayerPanel(RzLayerFile file) : base(file)
		{
			InitializeComponent();

			Background = Brushes.Transparent;

			RzUiHelper.PopulateWithEndTypes(selectorEnd);
			_ActiveIndicator = selectorFirst;
			selectorFirst.IsSelected = true;
		}

		/// <summary>
		/// The layer file must be a breathing file for _DataFile to be set; otherwise the cast
		/// gives null and later apply steps that use _DataFile will fail.
		/// </summary>
		public static RzBreathingLayerPanel GeneratePanel(IRzWindowHost host, RzLayerFile layerfile)
		{
			RzBreathingLayerPanel panel = new RzBreathingLayerPanel(layerfile);
			panel._DataFile = layerfile as RzLayerFileBreathing;
			panel.RzWindowHost = host;
			panel.selectorDuration.DefaultValue = RzDuration.Medium;
			panel.selectorTimes.DefaultValue = 1;

			return panel;
		}


		/// <summary>
		/// In random mode the colors are not user-chosen, so both indicators and all three color
		/// editors are disabled.
		/// </summary>
		private void UpdateUiBasedOnRandom()
		{
			bool israndom = (selectorRandom.IsChecked == true);
			selectorFirst.IsRandom = israndom;
			selectorFirst.IsEnabled = (israndom == false);
			selectorSecond.IsRandom = israndom;
			selectorSecond.IsEnabled = (israndom == false);

			selectorColorPicker.IsEnabled = (israndom == false);
			selectorPresetColor.IsEnabled = (israndom == false);
			selectorRgb.IsEnabled = (israndom == false);
		}

		/// <summary>
		/// Reset loads the default properties into the controls with events suppressed, then
		/// applies them to the selection.
		/// </summary>
		private void btnReset_Click(object sender, RoutedEventArgs e)
		{
			SetToDefaults();
			ApplyChangesToSelections();
		}

		/// <summary>
		/// The picker's luminosity is reset to 0.5 before its color is set from the RGB value.
		/// </summary>
		private void selectorRgb_OnColorValueChanged(object sender, EventArgs e)
		{
			if (_SkipPropertyChangeEvents) {
				return;
			}

			if (_ActiveIndicator != null)
			{
				selectorColorPicker.LuminosityValue = 0.5;
				selectorColorPicker.ColorValue = selectorRgb.ColorValue;
				_ActiveIndicator.ColorValue = selectorRgb.ColorValue;

				ApplyChangesToSelections();
			}
		}

		/// <summary>
		/// Unlike the RGB handler, this one does not check the skip flag itself; ApplyNewPattern
		/// does.
		/// </summary>
		private void selectorPresetColor_OnColorValueChanged(object sender, EventArgs e)
		{
			selectorColorPicker.LuminosityValue = 0.5;
			selectorColorPicker.ColorValue = selectorPresetColor.ColorValue;
			if (_ActiveIndicator != null)
			{
				_ActiveIndicator.ColorValue = selectorPresetColor.ColorValue;
				selectorRgb.ColorValue = _ActiveIndicator.ColorValue;
			}

			ApplyNewPattern();
		}

		private void selectorColorPicker_OnColorValueChanged(object sender, EventArgs e)
		{
			if (_ActiveIndicator != null)
			{
				_ActiveIndicator.ColorValue = selectorColorPicker.ColorValue;
				selectorRgb.ColorValue = _ActiveIndicator.ColorValue;
				ApplyNewPattern();
			}
		}

		/// <summary>
		/// Makes the clicked indicator the only selected one and loads its color and random state
		/// into the editors under the skip flag, so switching indicators changes no data.
		/// </summary>
		private void selectorColor_OnClick(object sender, EventArgs e)
		{
			RzColorIndicator indicator = sender as RzColorIndicator;

			selectorFirst.IsSelected = false;
			selectorSecond.IsSelected = false;

			indicator.IsSelected = true;
			_ActiveIndicator = indicator;

			_SkipPropertyChangeEvents = true;
			selectorColorPicker.LuminosityValue = 0.5;
			selectorColorPicker.ColorValue = _ActiveIndicator.ColorValue;
			selectorRgb.ColorValue = _ActiveIndicator.ColorValue;
			selectorRandom.IsChecked = _ActiveIndicator.IsRandom;
			UpdateUiBasedOnRandom();
			_SkipPropertyChangeEvents = false;
		}

		private void selectorRandom_CheckedChanged(object sender, RoutedEventArgs e)
		{
			if (_SkipPropertyChangeEvents) {
				return;
			}
			UpdateUiBasedOnRandom();
			ApplyChangesToSelections();
		}

		private void selector_OnValueChanged(object sender, EventArgs e)
		{
			if (_SkipPropertyChangeEvents) {
				return;
			}
			ApplyChangesToSelections();
		}

		/// <summary>
		/// UpdateEndTypeOptions may switch the end selection to END_AFTER; the flag stops that
		/// change from applying on its own, and one apply follows afterwards.
		/// </summary>
		private void selector_CheckedChanged(object sender, RoutedEventArgs e)
		{
			if (_SkipPropertyChangeEvents) {
				return;
			}
			_SkipPropertyChangeEvents = true;
			UpdateEndTypeOptions();
			_SkipPropertyChangeEvents = false;
			ApplyChangesToSelections();
		}

		/// <summary>
		/// The SelectionChanged event can fire while the XAML is still loading, before
		/// selectorTimes is assigned. The repeat-count control is enabled and cleared of its null
		/// marker even when events are skipped.
		/// </summary>
		private void selectorEnd_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (selectorTimes == null) {
				return;
			}
			RzEndTypes endtype = RzUiHelper.GetEndType(selectorEnd);
			selectorTimes.IsEnabled = (endtype == RzEndTypes.END_AFTER);
			if (selectorTimes.IsEnabled && selectorTimes.IsNullPropertyValue) {
				selectorTimes.IsNullPropertyValue = false;
			}
			if (_SkipPropertyChangeEvents) {
				return;
			}
			ApplyChangesToSelections();
		}

		/// <summary>
		/// Applies only when a breathing data file is present and events are not suppressed.
		/// </summary>
		private void ApplyNewPattern()
		{

			if (_DataFile != null)
			{
				if (_SkipPropertyChangeEvents) {
					return;
				}
				ApplyChangesToSelections();
			}
		}

		public override void SetToDefaults()
		{
			base.SetToDefaults();

			RzLayerEffectBreathingProperties prop = RzLayerEffectBreathingProperties.GetDefaults();

			UpdateUiDisplay(prop);
		}

		public override void SetToNullProperties()
		{
			base.SetToNullProperties();

			RzLayerEffectBreathingProperties prop = RzLayerEffectBreathingProperties.GetNulledValueProperties();

			UpdateUiDisplay(prop);
		}

		/// <summary>
		/// For each selected shape, the shape's own group is cloned, or defaults are used when it
		/// has none. Only non-null controls overwrite the copy, so on a mixed selection each shape
		/// keeps its own values for fields the user left untouched. The copy is resolved to a group
		/// of the data file, the key is moved into it, and the groupings are reorganized. The
		/// controls are then refreshed from the result.
		/// </summary>
		protected override void OnApplyChangesToSelections()
		{
			if (_SkipPropertyChangeEvents) {
				return;
			}

			RzLayerEffectBreathingProperties activegroup;
			RzLayerEffectBreathingProperties resultgroup = null;

			if (_SelectedItems != null && _SelectedItems.Count > 0)
			{
				_DataFile.IsDirty = true;

				foreach (RzShape shape in _SelectedItems)
				{
					activegroup = null;
					RzLayerEffectBreathingProperties group = shape.KeyInfo.ActiveGroup as RzLayerEffectBreathingProperties;
					if (group == null)
					{
						activegroup = RzLayerEffectBreathingProperties.GetDefaults();
					}
					else
					{
						activegroup = RzLayerEffectBreathingProperties.Clone(group);
					}
					GetCurrentUiValues(activegroup);
					resultgroup = _DataFile.GetGroup(activegroup) as RzLayerEffectBreathingProperties;
					if (resultgroup != null)
					{
						resultgroup.ConsumeKey(shape.KeyInfo);
						shape.IsShowingIndicator = true;
					}
				}
				_DataFile.OrganizeGroupings();

				// resultgroup is the group resolved for the last shape in the loop.
				if (resultgroup != null)
				{
					// When every selected key had no group before, they all received the same UI
					// values, so the last result group already describes the whole selection.
					if (_IsAllNullGroupSelection)
					{
						UpdateUiDisplay(resultgroup);
						_IsAllNullGroupSelection = false;
						return;
					}


					// The distinct groups are collected again from the shapes after regrouping,
					// because one edit can leave the selection spread over several groups.
					List<RzLayerEffectProperties> groups = new List<RzLayerEffectProperties>();
					foreach (RzShape shape in _SelectedItems)
					{
						if ((shape.KeyInfo.ActiveGroup != null) && (!groups.Contains(shape.KeyInfo.ActiveGroup)))
						{
							groups.Add(shape.KeyInfo.ActiveGroup);
						}
					}

					// Example: two groups with durations that differ give Duration -1, which
					// UpdateUiDisplay shows as a null duration; differing end types reset End to
					// NONE with 0, which clears the end selection.
					if (groups.Count > 1)
					{
						RzLayerEffectBreathingProperties consolidatedresult = RzLayerEffectBreathingProperties.GetDefaults();
						RzLayerEffectBreathingProperties firstgroup = (RzLayerEffectBreathingProperties)groups[0];
						consolidatedresult.IsRandom.IsNullPropertyValue = firstgroup.IsRandom.IsNullPropertyValue;
						consolidatedresult.IsRandom.Value = firstgroup.IsRandom.Value;
						consolidatedresult.Color1.Copy(firstgroup.Color1);
						consolidatedresult.Color2.Copy(firstgroup.Color2);
						consolidatedresult.Duration = firstgroup.Duration;
						consolidatedresult.Start = firstgroup.Start;
						consolidatedresult.End = new EndProperty(firstgroup.End.EndType, firstgroup.End.DoubleValue);

						foreach (RzLayerEffectBreathingProperties group in groups)
						{
							if (group != firstgroup)
							{
								if (!consolidatedresult.Color1.Equals(group.Color1))
								{
									consolidatedresult.Color1.IsNullPropertyValue = true;
								}
								if (!consolidatedresult.Color2.Equals(group.Color2))
								{
									consolidatedresult.Color2.IsNullPropertyValue = true;
								}
								if (!consolidatedresult.IsRandom.Equals(group.IsRandom))
								{
									consolidatedresult.IsRandom.IsNullPropertyValue = true;
								}
								if (consolidatedresult.Duration != group.Duration)
								{
									consolidatedresult.Duration = -1;
								}
								if (consolidatedresult.Start != group.Start)
								{
									consolidatedresult.Start = RzTriggerTypes.None;
								}
								if (consolidatedresult.End.EndType != group.End.EndType)
								{
									consolidatedresult.End = new EndProperty(RzEndTypes.NONE, 0);
								}
								else if (consolidatedresult.End.DoubleValue != group.End.DoubleValue)
								{
									consolidatedresult.End.DoubleValue = 0;
								}
							}
						}

						UpdateUiDisplay(consolidatedresult);
					}
					else
					{
						UpdateUiDisplay(resultgroup);
					}
				}
			}
		}

		/// <summary>
		/// Returns nothing; it writes the control values into activegroup and skips every control
		/// that holds a null marker.
		/// </summary>
		private void GetCurrentUiValues(RzLayerEffectBreathingProperties activegroup)
		{
			if (selectorFirst.IsNullPropertyValue == false)
			{
				activegroup.Color1 = RzUiHelper.ToRgbItem(selectorFirst.ColorValue, false);
			}
			if (selectorSecond.IsNullPropertyValue == false)
			{
				activegroup.Color2 = RzUiHelper.ToRgbItem(selectorSecond.ColorValue, false);
			}
			if (RzUiExtentions.IsNullPropertyValue(selectorRandom) == false)
			{
				activegroup.IsRandom.IsNullPropertyValue = false;
				activegroup.IsRandom.Value = (selectorRandom.IsChecked == true);
			}

			// Short and Long map to their breathing duration constants; any other value is stored
			// as Medium.
			if (selectorDuration.IsNullPropertyValue == false)
			{
				if (selectorDuration.Value == RzDuration.Short)
				{
					activegroup.Duration = RzDurationValues.Breathing_Short;
				}
				else if (selectorDuration.Value == RzDuration.Long)
				{
					activegroup.Duration = RzDurationValues.Breathing_Long;
				}
				else
				{
					activegroup.Duration = RzDurationValues.Breathing_Medium;
				}
			}

			// With neither trigger radio checked the start is mixed, and the group's existing
			// start is kept.
			if (GetCurrentStartTrigger() != RzTriggerTypes.None)
			{
				activegroup.Start = GetCurrentStartTrigger();
			}

			if (RzUiExtentions.IsNullPropertyValue(selectorEnd) == false)
			{
				activegroup.End.EndType = RzUiHelper.GetEndType(selectorEnd);
			}

			if (selectorTimes.IsNullPropertyValue == false)
			{
				activegroup.End.DoubleValue = selectorTimes.Value;
			}

			if (selectorTimes.IsNullPropertyValue == false)
			{
				activegroup.End.DoubleValue = selectorTimes.Value;
			}
		}

		private RzTriggerTypes GetCurrentStartTrigger()
		{
			if (selectorKeyPress.IsChecked == true)
			{
				return RzTriggerTypes.Keypress;
			}
			if (selectorAutomatic.IsChecked == true)
			{
				return RzTriggerTypes.Auto;
			}
			return RzTriggerTypes.None;
		}

		/// <summary>
		/// The KEYPRESS end option is shown only when the effect starts on a key press. If that
		/// option is hidden while selected, the end type falls back to END_AFTER.
		/// </summary>
		private void UpdateEndTypeOptions()
		{
			if (selectorKeyPress.IsChecked == true)
			{
				ComboBoxItem trigger = RzUiHelper.GetEndTypeItem(selectorEnd, RzEndTypes.KEYPRESS);
				if (trigger != null)
				{
					trigger.Visibility = Visibility.Visible;
				}
			}
			else
			{
				ComboBoxItem trigger = RzUiHelper.GetEndTypeItem(selectorEnd, RzEndTypes.KEYPRESS);
				if (trigger != null)
				{
					trigger.Visibility = Visibility.Collapsed;
					if (trigger.IsSelected)
					{
						RzUiHelper.SetEndType(selectorEnd, RzEndTypes.END_AFTER);
					}
				}
			}
		}

		/// <summary>
		/// An empty selection shows null markers and disables the whole panel. If any selected key
		/// has no group, every field is shown as mixed rather than merged.
		/// </summary>
		protected override void OnUpdateDisplayedProperties(List<RzShape> selecteditems,
			List<RzLayerEffectProperties> groups, bool hasnullgroup, bool isselectionevent)
		{
			_SelectedItems = selecteditems;
			if (_SelectedItems.Count == 0)
			{
				UpdateUiDisplay(RzLayerEffectBreathingProperties.GetNulledValueProperties());
				IsEnabled = false;
				return;
			}
			IsEnabled = true;

			// Merging starts from the first group; each later group that differs in a field turns
			// that field into its null marker. The markers are -1 for duration, None for start,
			// NONE with 0 for end type and 0 for the count.
			RzLayerEffectBreathingProperties consolidatedresult;
			if (groups.Count > 0)
			{
				if (hasnullgroup)
				{
					consolidatedresult = RzLayerEffectBreathingProperties.GetNulledValueProperties();
				}
				else
				{
					consolidatedresult = RzLayerEffectBreathingProperties.GetDefaults();

					RzLayerEffectBreathingProperties firstgroup = (RzLayerEffectBreathingProperties)groups[0];
					consolidatedresult.IsRandom.IsNullPropertyValue = firstgroup.IsRandom.IsNullPropertyValue;
					consolidatedresult.IsRandom.Value = firstgroup.IsRandom.Value;

					consolidatedresult.Color1.Copy(firstgroup.Color1);
					consolidatedresult.Color2.Copy(firstgroup.Color2);
					consolidatedresult.Duration = firstgroup.Duration;
					consolidatedresult.Start = firstgroup.Start;
					consolidatedresult.End = new EndProperty(firstgroup.End.EndType, firstgroup.End.DoubleValue);

					foreach (RzLayerEffectBreathingProperties group in groups)
					{
						if (group != firstgroup)
						{
							if (!consolidatedresult.IsRandom.Equals(group.IsRandom))
							{
								consolidatedresult.IsRandom.IsNullPropertyValue = true;
							}
							if (!consolidatedresult.Color1.Equals(group.Color1))
							{
								consolidatedresult.Color1.IsNullPropertyValue = true;
							}
							if (!consolidatedresult.Color2.Equals(group.Color2))
							{
								consolidatedresult.Color2.IsNullPropertyValue = true;
							}
							if (consolidatedresult.Duration != group.Duration)
							{
								consolidatedresult.Duration = -1;
							}
							if (consolidatedresult.Start != group.Start)
							{
								consolidatedresult.Start = RzTriggerTypes.None;
							}
							if (consolidatedresult.End.EndType != group.End.EndType)
							{
								consolidatedresult.End = new EndProperty(RzEndTypes.NONE, 0);
							}
							else if (consolidatedresult.End.DoubleValue != group.End.DoubleValue)
							{
								consolidatedresult.End.DoubleValue = 0;
							}
						}
					}
				}
			}
			else
			{
				consolidatedresult = RzLayerEffectBreathingProperties.GetNulledValueProperties();
			}

			UpdateUiDisplay(consolidatedresult);
		}

		/// <summary>
		/// Fills every control from prop under the skip flag, so none of the change handlers
		/// applies anything while the display is being set.
		/// </summary>
		private void UpdateUiDisplay(RzLayerEffectBreathingProperties prop)
		{
			_SkipPropertyChangeEvents = true;

			if (prop.IsRandom.IsNullPropertyValue == false)
			{
				selectorRandom.IsChecked = prop.IsRandom.Value;
			}
			else
			{
				selectorRandom.SetNullPropertyValue();
			}

			// A null color shows Lime behind the null marker.
			if (prop.Color1.IsNullPropertyValue == false)
			{
				selectorFirst.ColorValue = RzUiHelper.ToColor(prop.Color1);
				selectorFirst.IsRandom = prop.IsRandom.Value;
			}
			else
			{
				selectorFirst.ColorValue = Colors.Lime;
				selectorFirst.IsNullPropertyValue = true;
			}

			if (prop.Color2.IsNullPropertyValue == false)
			{
				selectorSecond.ColorValue = RzUiHelper.ToColor(prop.Color2);
				selectorSecond.IsRandom = prop.IsRandom.Value;
			}
			else
			{
				selectorSecond.ColorValue = Colors.Lime;
				selectorSecond.IsNullPropertyValue = true;
			}

			// Ensures an indicator is active so that the RGB editor always mirrors one of them.
			if (_ActiveIndicator == null)
			{
				_ActiveIndicator = selectorFirst;
				selectorSecond.IsSelected = false;
				_ActiveIndicator.IsSelected = true;
			}

			selectorRgb.IsNullPropertyValue = _ActiveIndicator.IsNullPropertyValue;
			if (selectorRgb.IsNullPropertyValue == false)
			{
				selectorRgb.ColorValue = _ActiveIndicator.ColorValue;
			}

			UpdateUiBasedOnRandom();

			// Negative durations mean mixed values; other values map back to Short, Long or
			// Medium, with unknown values shown as Medium.
			if (prop.Duration >= 0)
			{
				RzDuration duration = RzDuration.Medium;
				if (prop.Duration == RzDurationValues.Breathing_Short)
				{
					duration = RzDuration.Short;
				}
				else if (prop.Duration == RzDurationValues.Breathing_Long)
				{
					duration = RzDuration.Long;
				}
				else
				{
					duration = RzDuration.Medium;
				}
				selectorDuration.Value = duration;
			}
			else
			{
				selectorDuration.IsNullPropertyValue = true;
			}

			// A None start leaves both trigger radios unchecked, which GetCurrentStartTrigger
			// reads back as None.
			if (prop.Start != RzTriggerTypes.None)
			{
				selectorKeyPress.IsChecked = (prop.Start == RzTriggerTypes.Keypress);
				selectorAutomatic.IsChecked = (selectorKeyPress.IsChecked != true);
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
				selectorEnd.SelectedIndex = -1;
			}
			// Runs after the end type is set, so a KEYPRESS end type is hidden and replaced when
			// the start is not a key press.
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
			selectorTimes.IsEnabled = (prop.End.EndType == RzEndTypes.END_AFTER);
			// A count of 0 or less is shown as a null marker, which is also how a mixed count
			// appears.
			if (prop.End.DoubleValue > 0)
			{
				selectorTimes.Value = prop.End.DoubleValue;
			}
			else
			{
				selectorTimes.IsNullPropertyValue = true;
			}

			_SkipPropertyChangeEvents = false;
		}

		/// <summary>
		/// Returns early when the host reports no selected keys. Only shapes with the effect
		/// enabled move into the default group.
		/// </summary>
		public override void ApplyDefaultToSelections()
		{
			if (_RzWindowHost.SelectionManager.SelectedKeyItems.Count == 0)
			{
				return;
			}

			RzLayerEffectBreathingProperties defaults = RzLayerEffectBreathingProperties.GetDefaults();
			RzLayerEffectBreathingProperties group = _DataFile.GetGroup(defaults) as RzLayerEffectBreathingProperties;

			foreach (RzShape shape in _SelectedItems)
			{
				if (shape.IsEffectEnabled)
				{
					group.ConsumeKey(shape.KeyInfo);
					shape.IsShowingIndicator = true;
				}
			}
			_DataFile.OrganizeGroupings();

			UpdateUiDisplay(group);
		}

		/// <summary>
		/// Clearing key settings is left to the window host.
		/// </summary>
		private void btnClearEffect_Click(object sender, RoutedEventArgs e)
		{
			if (_RzWindowHost != null)
			{
				_RzWindowHost.ClearKeySettings();
			}
		}
	}
}
