/*
 * Carries a dialog's result and the chosen color brush to event handlers.
 */
using System;
using System.Windows.Media;

namespace AdvancedChromaConfigurator.UserControls
{
    public class DialogEventArgs : EventArgs
    {
        public DialogResult DialogResult { get; set; }
        public SolidColorBrush SelectedColor { get; set; }
    }
}
