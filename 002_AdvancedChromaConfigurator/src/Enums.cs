/*
 * Declares the popup identifiers and the contract a hosting window exposes. Through it, controls
 * can show or hide popups, trigger refreshes and previews, save or clear settings, and reach the
 * shared selection, color, layer and core managers.
 */
using Ixtelin.ChromaCoreManager;
using Ixtelin.ChromaCoreManager.Layers;
using Ixtelin.DataTracking.Logs;
using System.Drawing.Imaging;
using System.Windows.Controls;

namespace AdvancedChromaConfigurator {
    public enum Popup {
        /// <summary>
        /// ColorSelector is 0 and DetailIndicator follows as 1. These values are passed as
        /// PopupIndex to ShowPopupControl and HidePopupControl.
        /// </summary>
        ColorSelector = 0,
        DetailIndicator,
    }

    public interface IRzWindowHost {
        void ShowPopupControl(Popup PopupIndex, UserControl popupcontrol);
        void HidePopupControl(Popup PopupIndex, UserControl popupcontrol);
        void RefreshPresetSelection();
        void RefreshKeyboardSelectionView();
        void SendPreviewMessage();
        void SetToCustomTemplate();
        void DeleteCurrentLayerEffect(RzLayerFile LayerFile);
        RzSelectionManager SelectionManager { get; }
        RzColorManager ColorManager { get; }
        System.Windows.Window WindowHost { get; }
        RzLayerFile ActiveLayerFile { get; }
        RzChromaCoreManager TheManager { get; }
        RzUiLayerManager UiLayerManager { get; }
        void SaveLayerProfile();
        void ClearKeySettings();
        void OnDevicePanelLoaded();
    }
}
