/*
 * Exposes one read-write boolean, IsShowSelectionOnLoad, that implementers store and return.
 */
namespace Ixtelin.ChromaCoreManager.Layers {
    public interface IRzLayerFileSelectionProperties {
        bool IsShowSelectionOnLoad { get; set; }
    }
}
