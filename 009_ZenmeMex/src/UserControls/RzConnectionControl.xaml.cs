/*
 * Shows the panel for one sharing service together with a status line and a single button whose
 * caption follows the connection state. Setting ShareType collapses all five service views, then
 * makes the matching one visible and copies its text into the title. Setting ConnectionMode picks
 * the status and button texts from other text elements of the control. The button only raises
 * RzOnConnect, and the control never changes its own state. UpdateLanguage reruns both updates so
 * the copied texts follow their source elements.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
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
            // A transparent brush, unlike no brush, lets the whole control area receive mouse hits
            // while the content behind stays visible.
            Background = Brushes.Transparent;
        }

        RzSharingTypes _ShareType;
        [System.ComponentModel.Browsable(true)]
        public RzSharingTypes ShareType
        {
            get { return _ShareType; }
            set
            {
                // The field is stored first because UpdateShareTypeText switches on it rather than
                // on the incoming value.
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

        /// <summary>
        /// Makes the current service's view visible and copies its label into txtTitle. A value
        /// outside the five cases leaves every view collapsed and the title unchanged.
        /// </summary>
        void UpdateShareTypeText()
        {
            switch (_ShareType)
            {
                case RzSharingTypes.Facebook:
                    {
                        viewFacebook.Visibility = Visibility.Visible;
                        txtTitle.Text = txtFacebook.Text;
                    }
                    break;
                case RzSharingTypes.Twitter:
                    {
                        viewTwitter.Visibility = Visibility.Visible;
                        txtTitle.Text = txtTwitter.Text;
                    }
                    break;
                case RzSharingTypes.SinaWeibo:
                    {
                        viewSinaWeibo.Visibility = Visibility.Visible;
                        txtTitle.Text = txtSinaWeibo.Text;
                    }
                    break;
                case RzSharingTypes.TencentWeibo:
                    {
                        viewTencent.Visibility = Visibility.Visible;
                        txtTitle.Text = txtTencent.Text;
                    }
                    break;
                case RzSharingTypes.GooglePlus:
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

        /// <summary>
        /// Disconnected and Connected give the button the opposite action, while both transitional
        /// states offer Cancel. Any other value leaves the status and button text as they were.
        /// </summary>
        void UpdateConnectionModeText()
        {
            switch (_ConnectionMode)
            {
                case RzSharingStates.Disconnected:
                    {
                        txtStatus.Text = txtDisconnected.Text;
                        btnConnect.Content = txtConnect.Text;
                    }
                    break;
                case RzSharingStates.Connected:
                    {
                        txtStatus.Text = txtConnected.Text;
                        btnConnect.Content = txtDisconnect.Text;
                    }
                    break;
                case RzSharingStates.Connecting:
                    {
                        txtStatus.Text = txtConnectingAccount.Text;
                        btnConnect.Content = txtCancel.Text;
                    }
                    break;
                case RzSharingStates.Disconnecting:
                    {
                        txtStatus.Text = txtDisconnectingAccount.Text;
                        btnConnect.Content = txtCancel.Text;
                    }
                    break;
            }
        }

        [System.ComponentModel.Browsable(true)]
        public event EventHandler RzOnConnect;

        /// <summary>
        /// Raised the same way in every state, so a handler must read ConnectionMode to tell
        /// whether the click means connect, disconnect or cancel.
        /// </summary>
        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            if (RzOnConnect != null)
            {
                RzOnConnect(this, new EventArgs());
            }
        }

        /// <summary>
        /// Re-reads the title, status and button texts from their source elements, for use after
        /// those elements have been switched to another language.
        /// </summary>
        public void UpdateLanguage()
        {
            UpdateShareTypeText();
            UpdateConnectionModeText();
        }
    }
}
