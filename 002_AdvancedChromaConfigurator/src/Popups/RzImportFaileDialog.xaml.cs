/*
 * Shows a modal notice about a failed import, attached to the given owner window. Both button
 * handlers only close the window and never set a result, so Execute as shown returns None.
 */
using System.Windows;


namespace AdvancedChromaConfigurator.Popups
{
    /// <summary>
    /// Interaction logic for RzImportFaileDialog.xaml
    /// </summary>
    public partial class RzImportFaileDialog : Window
    {
        private RzImportFaileDialogResult _DialogResult;



        public RzImportFaileDialog()
        {
            InitializeComponent();
        }

        public static RzImportFaileDialogResult Execute(Window owner)
        {
            RzImportFaileDialog dlg = new RzImportFaileDialog();
            dlg.Owner = owner;
            dlg._DialogResult = RzImportFaileDialogResult.None;

            dlg.ShowDialog();

            return dlg._DialogResult;
        }

        /// <summary>
        /// Both buttons behave the same way: the window closes and the stored result stays
        /// unchanged.
        /// </summary>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
