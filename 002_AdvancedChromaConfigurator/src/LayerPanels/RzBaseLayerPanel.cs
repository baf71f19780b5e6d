/*
 * Base for the WPF panels that edit one layer's effect settings for the keys currently selected.
 * UpdateDisplayedProperties reduces the selected shapes to their distinct effect groups and passes
 * them to the subclass hook. ApplyChangesToSelections marks the host's layer manager dirty and
 * then calls the subclass's apply step. One color selector popup is created on first use, shown
 * and hidden through the window host, and its hide event calls OnColorSelectorPopupHide.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using AdvancedChromaConfigurator.UserControls;
using Ixtelin.ChromaCoreManager.Layers;
using System.Windows.Media;
using System.Windows;
using Ixtelin.ChromaCoreManager.Common;

namespace AdvancedChromaConfigurator.LayerPanels
{
	/// <summary>
	/// Abstract base panel for configuring a layer.
	/// </summary>
	public abstract class RzBaseLayerPanel : UserControl
	{
		protected IRzWindowHost _RzWindowHost;

		protected RzLayerFile _LayerFile;

		/// <summary>
		/// Selected shapes being edited; the base never assigns it, so a subclass must store the
		/// list it receives in OnUpdateDisplayedProperties.
		/// </summary>
		protected List<RzShape> _SelectedItems;

		/// <summary>
		/// True when no selected shape has an active group, which includes an empty selection.
		/// </summary>
		protected bool _IsAllNullGroupSelection;

		public RzBaseLayerPanel(RzLayerFile file)
		{
			_LayerFile = file;
			Loaded += RzBaseLayerPanel_Loaded;
		}

		private void RzBaseLayerPanel_Loaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// With no layer file, the getter reports Breathing and the setter does nothing.
		/// </summary>
		public RzLayerTypes LayerType
		{
			get { return (_LayerFile != null) ? _LayerFile.LayerType : RzLayerTypes.Breathing; }
			set
			{
				if (_LayerFile != null)
				{
					_LayerFile.LayerType = value;
				}
			}
		}

		public IRzWindowHost RzWindowHost
		{
			get { return _RzWindowHost; }
			set { _RzWindowHost = value; }
		}

		public virtual void OnColorSelectorPopupHide()
		{
		}

		public virtual void SetToDefaults()
		{
		}

		public virtual void SetToNullProperties()
		{
		}

		private RzColorSelectorPopupControl _ColorSelectorPopup;

		/// <summary>
		/// Created on first access, and its OnHide handler is attached only then, so it is attached
		/// once.
		/// </summary>
		public RzColorSelectorPopupControl ColorSelectorPopup
		{
			get
			{
				if (_ColorSelectorPopup == null)
				{
					_ColorSelectorPopup = new RzColorSelectorPopupControl();
					_ColorSelectorPopup.OnHide += _ColorSelectorPopup_OnHide;
				}
				return _ColorSelectorPopup;
			}
		}

		/// <summary>
		/// Does nothing without a window host, because the popup is placed relative to the host
		/// window.
		/// </summary>
		public void ShowColorSelectorPopup(Color value, int selectedpreset, FrameworkElement referencecontrol)
		{
			if (RzWindowHost != null)
			{
				ColorSelectorPopup.Adjust(value, selectedpreset, referencecontrol, RzWindowHost.WindowHost);
				RzWindowHost.ShowPopupControl(Popup.ColorSelector, ColorSelectorPopup);
			}
		}


		public void HideControlPopup(UserControl popupcontrol)
		{
			if (RzWindowHost != null)
			{
				RzWindowHost.HidePopupControl(Popup.ColorSelector, ColorSelectorPopup);
			}
		}

		private void _ColorSelectorPopup_OnColorValueChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Hides the popup through the host, then lets the subclass react.
		/// </summary>
		private void _ColorSelectorPopup_OnHide(object sender, EventArgs e)
		{
			if (RzWindowHost != null)
			{
				RzWindowHost.HidePopupControl(Popup.ColorSelector, ColorSelectorPopup);
			}

			OnColorSelectorPopupHide();
		}

		/// <summary>
		/// Example: three shapes, two sharing group A and one without a group, give groups [A] and
		/// hasNullGroup true, so the all-null flag is false.
		/// </summary>
		public void UpdateDisplayedProperties(List<RzShape> selecteditems, bool isselectionevent)
		{
			List<RzLayerEffectProperties> groups = new List<RzLayerEffectProperties>();
			bool hasNullGroup = false;
			foreach (RzShape shape in selecteditems)
			{
				if (shape.KeyInfo.ActiveGroup != null)
				{
					if (!groups.Contains(shape.KeyInfo.ActiveGroup))
					{
						groups.Add(shape.KeyInfo.ActiveGroup);
					}
				}
				else
				{
					hasNullGroup = true;
				}
			}

			_IsAllNullGroupSelection = groups.Count == 0;

			OnUpdateDisplayedProperties(selecteditems, groups, hasNullGroup, isselectionevent);
		}

		protected virtual void OnUpdateDisplayedProperties(List<RzShape> selecteditems,
			List<RzLayerEffectProperties> groups, bool hasnullgroup, bool isselectionevent)
		{
		}

		/// <summary>
		/// The dirty flag is set before the subclass applies its changes, and it is set even if the
		/// subclass then returns early.
		/// </summary>
		public virtual void ApplyChangesToSelections()
		{
			if (_RzWindowHost != null && _RzWindowHost.UiLayerManager != null)
			{
				_RzWindowHost.UiLayerManager.SetLayerManagerAsDirty();
			}
			OnApplyChangesToSelections();
		}

		protected abstract void OnApplyChangesToSelections();

		public abstract void ApplyDefaultToSelections();
	}
}
