using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using AdvancedChromaConfigurator.UserControls;

using Ixtelin.ChromaCoreManager.Common;
using Ixtelin.ChromaCoreManager.Layers;

namespace AdvancedChromaConfigurator.LayerPanels {
	public partial class RzReactiveLayerPanel : RzBaseLayerPanel {
		private RzColorIndicator _ActiveIndicator;
		private RzLayerFileReactive _DataFile;
		private bool _SkipPropertyEvents;

		public RzReactiveLayerPanel(RzLayerFile file)
			: base(file) {
			InitializeComponent();
			this.Background = Brushes.Transparent;

			_ActiveIndicator = this.selectorFirst;
			selectorFirst.IsSelected = true;
		}

		/// <summary>
		/// _DataFile is set after the constructor runs and is null when the file is not
		/// RzLayerFileReactive.
		/// </summary>
		public static RzReactiveLayerPanel GeneratePanel(IRzWindowHost host, RzLayerFile layerfile) {
			return new RzReactiveLayerPanel(layerfile) {
				_DataFile = layerfile as RzLayerFileReactive,
				RzWindowHost = host
			};
		}

		private void UpdateUiBasedOnRandom() {
			this.selectorRgb.IsEnabled = !_ActiveIndicator.IsRandom;
			this.selectorColorPicker.IsEnabled = !_ActiveIndicator.IsRandom;
			this.selectorPresetColor.IsEnabled = !_ActiveIndicator.IsRandom;
		}

		#region Selector Events

		/// <summary>
		/// The colour goes to the host's selected key items even when no indicator is active.
		/// </summary>
		private void selectorColorPicker_OnColorValueChanged(object sender, EventArgs e) {
			if (_ActiveIndicator != null) {
				_ActiveIndicator.ColorValue = this.selectorColorPicker.ColorValue;
				this.selectorRgb.ColorValue = _ActiveIndicator.ColorValue;
				UpdateGroupProperties();
			}

			this._RzWindowHost.ColorManager.ApplyColorToSelectedKeyItems(this.selectorColorPicker.ColorValue);
		}

		private void selectorPresets_OnColorValueChanged(object sender, EventArgs e) {
			this.selectorColorPicker.LuminosityValue = 0.5;
			this.selectorColorPicker.ColorValue = this.selectorPresetColor.ColorValue;

			if (_ActiveIndicator != null) {
				_ActiveIndicator.ColorValue = this.selectorPresetColor.ColorValue;
				this.selectorRgb.ColorValue = _ActiveIndicator.ColorValue;
				UpdateGroupProperties();
			}
		}

		private void selectorColor_OnClick(object sender, EventArgs e) {
			RzColorIndicator indicator = sender as RzColorIndicator;

			this.selectorFirst.IsSelected = false;

			indicator.IsSelected = true;
			_ActiveIndicator = indicator;

			this.selectorColorPicker.LuminosityValue = 0.5;
			this.selectorColorPicker.ColorValue = _ActiveIndicator.ColorValue;

			this.selectorRgb.ColorValue = _ActiveIndicator.ColorValue;
		}

		/// <summary>
		/// Ignored while UpdateUiDisplay is filling the controls.
		/// </summary>
		private void selector_OnValueChanged(object sender, EventArgs e) {
			if (_SkipPropertyEvents)
				return;

			ApplyChangesToSelections();
		}

		private void btnReset_Click(object sender, RoutedEventArgs e) {
			SetToDefaults();
			ApplyChangesToSelections();
		}

		private void selectorRgb_OnColorValueChanged(object sender, EventArgs e) {
			if (_ActiveIndicator != null) {
				this.selectorColorPicker.LuminosityValue = 0.5;
				this.selectorColorPicker.ColorValue = this.selectorRgb.ColorValue;

				_ActiveIndicator.ColorValue = this.selectorRgb.ColorValue;
				UpdateGroupProperties();
			}
		}

		private void selectorPresetColor_OnColorValueChanged(object sender, EventArgs e) {
			if (_ActiveIndicator != null) {
				this.selectorColorPicker.LuminosityValue = 0.5;
				this.selectorColorPicker.ColorValue = this.selectorPresetColor.ColorValue;

				_ActiveIndicator.ColorValue = this.selectorPresetColor.ColorValue;
				this.selectorRgb.ColorValue = _ActiveIndicator.ColorValue;

				ApplyChangesToSelections();
			}
		}
		#endregion

		private void selectorRgb_OnValueChanged(object sender, EventArgs e) {
			UpdateGroupProperties();
		}

		/// <summary>
		/// _DataFile is re-read from _LayerFile; nothing is applied when the layer is not a
		/// reactive file.
		/// </summary>
		private void UpdateGroupProperties() {
			if (_SkipPropertyEvents == false) {
				_DataFile = _LayerFile as RzLayerFileReactive;
				if (_DataFile != null)
					ApplyChangesToSelections();
			}
		}

		#region UI Updates and Syncing

		/// <summary>
		/// Empty selection shows nulled values and disables the panel. For several groups, a field
		/// that differs between any two is shown as mixed: colour gets IsNullPropertyValue,
		/// Duration becomes -1 (e.g. durations A, A, B give -1, so the duration selector shows as
		/// null).
		/// </summary>
		protected override void OnUpdateDisplayedProperties(List<RzShape> selecteditems, List<RzLayerEffectProperties> groups, bool hasnullgroup, bool isselectionevent) {
			_SelectedItems = selecteditems;

			if (_SelectedItems.Count == 0) {
				UpdateUiDisplay(RzLayerEffectReactiveProperties.GetNulledValueProperties());
				this.IsEnabled = false;
				return;
			}

			this.IsEnabled = true;

			RzLayerEffectReactiveProperties groupprop;
			if (groups.Count > 0) {
				if (hasnullgroup) {
					groupprop = RzLayerEffectReactiveProperties.GetNulledValueProperties();
				}
				else {
					groupprop = RzLayerEffectReactiveProperties.GetDefaults();

					// The first group seeds the merge and is skipped by reference in the loop
					// below.
					RzLayerEffectReactiveProperties lastgroup = (RzLayerEffectReactiveProperties)groups[0];
					groupprop.Color1.Copy(lastgroup.Color1);
					groupprop.Duration = lastgroup.Duration;

					foreach (RzLayerEffectReactiveProperties grp in groups) {
						if (grp == lastgroup)
							continue;

						if (groupprop.Color1.Equals(grp.Color1) == false)
							groupprop.Color1.IsNullPropertyValue = true;

						if (groupprop.Duration != grp.Duration)
							groupprop.Duration = -1;
					}
				}
			}
			else {
				groupprop = RzLayerEffectReactiveProperties.GetNulledValueProperties();
			}

			UpdateUiDisplay(groupprop);
		}

		private void UpdateUiDisplay(RzLayerEffectReactiveProperties prop) {
			// Setting selector values below raises their change events; this flag keeps those
			// handlers from writing the displayed values back to the selected keys. It must be
			// cleared at the end.
			this._SkipPropertyEvents = true;

			if (prop.Color1.IsNullPropertyValue) {
				selectorFirst.IsRandom = false;
				selectorFirst.IsNullPropertyValue = true;
				selectorRgb.IsNullPropertyValue = true;
			}
			else {
				selectorRgb.IsNullPropertyValue = false;
				selectorFirst.IsRandom = false;
				selectorFirst.IsNullPropertyValue = false;
				selectorFirst.ColorValue = RzUiHelper.ToColor(prop.Color1);
				this.selectorRgb.ColorValue = selectorFirst.ColorValue;
			}

			// Zero or -1 means mixed or unset. Any value other than the Short or Long constant is
			// shown as Medium.
			if (prop.Duration > 0) {
				RzDuration dur = RzDuration.Medium;
				double duration = prop.Duration;
				if (duration == RzDurationValues.Reactive_Short) {
					dur = RzDuration.Short;
				}
				else if (duration == RzDurationValues.Reactive_Long) {
					dur = RzDuration.Long;
				}
				else {
					dur = RzDuration.Medium;
				}

				selectorDuration.Value = dur;
			}
			else {
				selectorDuration.IsNullPropertyValue = true;
			}

			// Guarantees an active indicator before the colour picker is synced from it.
			if (_ActiveIndicator == null) {
				_ActiveIndicator = this.selectorFirst;
				this.selectorFirst.IsSelected = true;
			}

			this.selectorColorPicker.IsNullPropertyValue = _ActiveIndicator.IsNullPropertyValue;
			if (this.selectorColorPicker.IsNullPropertyValue == false) {
				this.selectorColorPicker.ColorValue = _ActiveIndicator.ColorValue;
			}

			this._SkipPropertyEvents = false;
		}

		public override void SetToDefaults() {
			base.SetToDefaults();
			RzLayerEffectReactiveProperties prop = RzLayerEffectReactiveProperties.GetDefaults();
			_ActiveIndicator = this.selectorFirst;
			this.selectorFirst.IsSelected = true;
			this.UpdateUiDisplay(prop);
		}

		public override void SetToNullProperties() {
			base.SetToNullProperties();
			RzLayerEffectReactiveProperties prop = RzLayerEffectReactiveProperties.GetNulledValueProperties();
			_ActiveIndicator = this.selectorFirst;
			this.UpdateUiDisplay(prop);
		}
		#endregion

		#region Apply Changes Methods

		/// <summary>
		/// Each key starts from a clone of its current group, or from defaults if it has none, and
		/// only non-null UI fields are written over it. Fields shown as mixed therefore keep each
		/// key's own value.
		/// </summary>
		protected override void OnApplyChangesToSelections() {
			if (this._SelectedItems == null || this._SelectedItems.Count <= 0)
				return;

			RzLayerEffectReactiveProperties tempprop, lastgroup = null;

			_DataFile.IsDirty = true;
			foreach (RzShape item in _SelectedItems) {
				tempprop = null;
				RzLayerEffectReactiveProperties grp = item.KeyInfo.ActiveGroup as RzLayerEffectReactiveProperties;
				if (grp == null) {
					tempprop = RzLayerEffectReactiveProperties.GetDefaults();
				}
				else {
					tempprop = RzLayerEffectReactiveProperties.Clone(grp);
				}

				GetCurrentUiValues(tempprop);

				// The data file returns the group for these values and that group takes the key.
				lastgroup = _DataFile.GetGroup(tempprop) as RzLayerEffectReactiveProperties;
				if (lastgroup != null) {
					lastgroup.ConsumeKey(item.KeyInfo);
					item.IsShowingIndicator = true;
				}
			}

			// Regroup only after every key has moved, not once per key.
			_DataFile.OrganizeGroupings();
			// When the selection had only null groups, the display is refreshed from the group the
			// last key joined.
			if (_IsAllNullGroupSelection && lastgroup != null) {
				UpdateUiDisplay(lastgroup);
				_IsAllNullGroupSelection = false;
			}
		}

		/// <summary>
		/// A selector in the null state leaves that field of the group unchanged.
		/// </summary>
		private void GetCurrentUiValues(RzLayerEffectReactiveProperties activegroup) {
			if (this.selectorFirst.IsNullPropertyValue == false) {
				activegroup.Color1 = RzUiHelper.ToRgbItem(this.selectorFirst.ColorValue, false);
			}

			if (this.selectorDuration.IsNullPropertyValue == false) {
				switch (selectorDuration.Value) {
					case RzDuration.Short: {
							activegroup.Duration = RzDurationValues.Reactive_Short;
							break;
						}
					case RzDuration.Long: {
							activegroup.Duration = RzDurationValues.Reactive_Long;
							break;
						}
					default: {
							activegroup.Duration = RzDurationValues.Reactive_Medium;
							break;
						}
				}
			}
		}

		/// <summary>
		/// All selected keys join the single group the data file returns for default values.
		/// </summary>
		public override void ApplyDefaultToSelections() {
			if (_RzWindowHost.SelectionManager.SelectedKeyItems.Count == 0) {
				return;
			}

			RzLayerEffectReactiveProperties defprops = RzLayerEffectReactiveProperties.GetDefaults();
			RzLayerEffectReactiveProperties grp = _DataFile.GetGroup(defprops) as RzLayerEffectReactiveProperties;

			foreach (RzShape item in _SelectedItems) {
				grp.ConsumeKey(item.KeyInfo);
				item.IsShowingIndicator = true;
			}

			_DataFile.OrganizeGroupings();
			UpdateUiDisplay(grp);
		}
		#endregion

		#region ClearKeySettings

		private void btnClearEffect_Click(object sender, RoutedEventArgs e) {
			if (_RzWindowHost != null) {
				_RzWindowHost.ClearKeySettings();
			}
		}
		#endregion
	}
}
