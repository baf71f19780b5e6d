using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixtelin.Sharing;
using Ixtelin.Sharing.UI;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// Interaction logic for RzConnectionControl.xaml
    /// </summary>
    public partial class RzConnectionControl : UserControl
    {
        public RzConnectionControl()
        {
            InitializeComponent();
            Background = Brushes.Transparent;
        }

        RzSharingTypes _ShareType;
        [System.ComponentModel.Browsable(true)]
        public RzSharingTypes ShareType
        {
            get { return _ShareType; }
            set
            {
                _ShareType = value;
                // Hide all the views first
                viewFacebook.Visibility = Visibility.Collapsed;
                viewTwitter.Visibility = Visibility.Collapsed;
                viewSinaWeibo.Visibility = Visibility.Collapsed;
                viewTencent.Visibility = Visibility.Collapsed;
                viewGooglePlus.Visibility = Visibility.Collapsed;
                // Display the correct link
                UpdateShareTypeText();
            }
        }

        void UpdateShareTypeText()
        {
            switch (_ShareType)
            {
                case RzSharingTypes.FACEBOOK:
                    {
                        viewFacebook.Visibility = Visibility.Visible;
                        txtTitle.Text = txtFacebook.Text;
                    }
                    break;
                case RzSharingTypes.TWITTER:
                    {
                        viewTwitter.Visibility = Visibility.Visible;
                        txtTitle.Text = txtTwitter.Text;
                    }
                    break;
                case RzSharingTypes.SINA_WEIBO:
                    {
                        viewSinaWeibo.Visibility = Visibility.Visible;
                        txtTitle.Text = txtSinaWeibo.Text;
                    }
                    break;
                case RzSharingTypes.TENCENT:
                    {
                        viewTencent.Visibility = Visibility.Visible;
                        txtTitle.Text = txtTencent.Text;
                    }
                    break;
                case RzSharingTypes.GOOGLE_PLUS:
                    {
                        viewGooglePlus.Visibility = Visibility.Visible;
                        txtTitle.Text = txtGooglePlus.Text;
                    }
                    break;
            }
        }

        RzSharingStates _ConnectionMode;
        public RzSharingStates ConnectionMode
        {
            get { return _ConnectionMode; }
            set
            {
                _ConnectionMode = value;
                UpdateConnectionModeText();
            }
        }

        void UpdateConnectionModeText()
        {
            switch (_ConnectionMode)
            {
                case RzSharingStates.DISCONNECTED:
                    {
                        txtStatus.Text = txtDisconnected.Text;
                        btnConnect.Content = txtConnect.Text;
                    }
                    break;
                case RzSharingStates.CONNECTED:
                    {
                        txtStatus.Text = txtConnected.Text;
                        btnConnect.Content = txtDisconnect.Text;
                    }
                    break;
                case RzSharingStates.CONNECTING:
                    {
                        txtStatus.Text = txtConnectingAccount.Text;
                        btnConnect.Content = txtCancel.Text;
                    }
                    break;
                case RzSharingStates.DISCONNECTING:
                    {
                        txtStatus.Text = txtDisconnectingAccount.Text;
                        btnConnect.Content = txtCancel.Text;
                    }
                    break;
            }
        }

        [System.ComponentModel.Browsable(true)]
        public event EventHandler RzOnConnect;

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            if (RzOnConnect != null)
            {
                RzOnConnect(this, new EventArgs());
            }
        }

        public void UpdateLanguage()
        {
            UpdateShareTypeText();
            UpdateConnectionModeText();
        }
    }
}
