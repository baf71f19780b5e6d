/*
 * Wraps the WPF open and save file dialogs behind two static calls that preset the file name,
 * default extension and filter string, show the dialog modally and return the chosen path.
 */
using Microsoft.Win32;

namespace AdvancedChromaConfigurator
{
    public static class RzFileBrowser
    {
        public static string ShowOpenDialog(string defaultfilename, string defaultext, string filters)
        {
            var dlg = new OpenFileDialog();
            dlg.FileName = defaultfilename;
            dlg.DefaultExt = defaultext;
            dlg.Filter = filters;

            // ShowDialog returns a nullable bool and only true counts as a choice, so cancelling
            // or closing the dialog yields an empty string, never null.
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                // Open document 
                return dlg.FileName;
            }
            return string.Empty;
        }

        public static string ShowSaveDialog(string defaultfilename, string defaultext, string filters)
        {
            var dlg = new SaveFileDialog();
            dlg.FileName = defaultfilename;
            dlg.DefaultExt = defaultext;
            dlg.Filter = filters;

            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                return dlg.FileName;
            }
            return string.Empty;
        }
    }
}
