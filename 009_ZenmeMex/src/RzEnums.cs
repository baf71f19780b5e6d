/*
 * Declares the dialog outcome values and the kinds of product image and XML assets.
 */
namespace ZenmeMex
{
    public enum RzDialogResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
    }

    public enum RzImageType
    {
        selector = 0,
        Parent = 1,
        Child = 2,
        LayoutXML = 3,
        PropertyXML = 4,
    }
}
