/*
 * Shared UI types: a three-step duration, a layer-selection callback, a marker for property
 * controls holding a null value, and a flags dialog result.
 */
using System.Windows.Controls;
using System.Windows;
using Ixtelin.ChromaCoreManager;

using System;
using Ixtelin.ChromaCoreManager.Layers;

namespace AdvancedChromaConfigurator.UserControls {
    public enum RzDuration {
        Short,

        Medium,

        Long
    }

    public delegate void OnLayerSelectionChangedDelegate(object sender, RzLayerItemControl selecteditem);

    public interface INullablePropertyControl {
        bool IsNullPropertyValue { get; set; }
    }

    /// <summary>
    /// Ok is 1 and Cancel is 2, which are separate bits, so [Flags] lets them combine as 3.
    /// </summary>
    [Flags]
    public enum DialogResult {
        Ok = 1,
        Cancel = 2,
    }
}
