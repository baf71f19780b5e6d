using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Sharing.UI;
using Ixtelin.Wpf.Localization;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// The share menu: save the current view as a PNG file or post it to a social network.
    /// </summary>
    public partial class RzShareComboBoxControl : UserControl
    {
        /// <summary>
        /// Headers are read from the localized resources only here, at construction.
        /// </summary>
        public RzShareComboBoxControl()
        {
            InitializeComponent();

            menuItemShare.Header = LocalizationManager.ResourceManager.GetString("SHARE");
            RzItemFile.Header = LocalizationManager.ResourceManager.GetString("SAVE");
            RzItemFacebook.Header = LocalizationManager.ResourceManager.GetString("FACEBOOK");
            RzItemTwitter.Header = LocalizationManager.ResourceManager.GetString("TWITTER");
            RzItemSinaWeibo.Header = LocalizationManager.ResourceManager.GetString("SINA_WEIBO");
            RzItemTencent.Header = LocalizationManager.ResourceManager.GetString("TENCENT");
        }

        /// <summary>
        /// Raised with the network of the item the user picked.
        /// </summary>
        [Browsable(true)]
        public event SharingItemClickDelegate RzOnSharingItemClick;

        private void RzItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            // Only items whose Tag holds an RzSharingTypes value raise the event, so an item
            // without a Tag is ignored.
            if (item == null || !(item.Tag is RzSharingTypes))
            {
                return;
            }

            // Nothing is raised when no handler is subscribed.
            if (RzOnSharingItemClick != null)
            {
                RzOnSharingItemClick((RzSharingTypes)item.Tag);
            }
        }
    }
}
