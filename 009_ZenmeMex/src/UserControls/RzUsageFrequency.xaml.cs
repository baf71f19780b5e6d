namespace ZenmeMex.UserControls
{
    using Ixtelin.Localization;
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
