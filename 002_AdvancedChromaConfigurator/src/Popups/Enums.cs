/*
 * Dialog outcome codes for close confirmation and import failure; None is each one's zero default.
 */
namespace AdvancedChromaConfigurator.Popups {
    public enum RzCloseConfirmationResult {
        None=0,
        Apply,
        DoNotApply,
        Cancel,
    }
    public enum RzImportFaileDialogResult {
        None = 0,
        OK,
    }
}
