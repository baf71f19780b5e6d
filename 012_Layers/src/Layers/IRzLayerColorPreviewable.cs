/*
 * Lets a layer give back one RzRgbItem as its colour preview.
 */
namespace Ixtelin.ChromaCoreManager.Layers {
    using Ixtelin.ChromaCoreManager.Common;

    public interface IRzLayerColorPreviewable {
        RzRgbItem GetColorPreview();
    }
}
