/*
 * User control that sets itself as its own DataContext before InitializeComponent, so XAML
 * bindings resolve against its own properties.
 */
namespace ZenmeMex.UserControls
{
    using Ixtelin.Wpf.Localization;
    using System.Windows.Controls;

    public partial class RzUsageFrequency : UserControl
    {
        public RzUsageFrequency()
        {
            this.DataContext = this;
            this.InitializeComponent();
        }
    }
}
