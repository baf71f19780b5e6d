using System.Windows.Controls;

namespace AdvancedChromaConfigurator
{
    /// <summary>
    /// System.Windows.Controls.Control Extentions for Advanced Chroma Config App
    /// </summary>
    public static class RzUiExtentions
    {
        /// <summary>
        /// Checks if the combo box has a null property value
        /// </summary>
        /// <param name="cmb"></param>
        /// <returns></returns>
        public static bool IsNullPropertyValue(this ComboBox cmb)
        {
            // -1 is the value for no selection; index 0 is a real first item.
            return -1 == cmb.SelectedIndex;
        }
        
        /// <summary>
        /// Set the combo box to have a null property value
        /// </summary>
        /// <param name="cmb"></param>
        public static void SetNullPropertyValue(this ComboBox cmb)
        {
            cmb.SelectedIndex = -1;
        }

        /// <summary>
        /// Checks if the checkbox has a null property value
        /// </summary>
        /// <param name="chk"></param>
        /// <returns></returns>
        public static bool IsNullPropertyValue(this CheckBox chk)
        {
            // Only null counts; false is a real unchecked value.
            return !chk.IsChecked.HasValue;
        }

        /// <summary>
        /// Set the check box to have a null property value
        /// </summary>
        /// <param name="chk"></param>
        public static void SetNullPropertyValue(this CheckBox chk)
        {
            // Null shows the indeterminate state even when IsThreeState is false.
            chk.IsChecked = null;
        }
    }
}
