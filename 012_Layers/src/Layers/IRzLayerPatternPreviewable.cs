/*
 * Lets a layer expose a read-only RzPatternItem, CustomPattern, for preview.
 */
namespace Ixtelin.ChromaCoreManager.Layers {
    using Ixtelin.ChromaCoreManager.Common;

    public interface IRzLayerPatternPreviewable {
        RzPatternItem CustomPattern { get; }
    }
}
