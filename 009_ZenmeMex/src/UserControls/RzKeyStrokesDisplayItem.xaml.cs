/*
 * Shows a value and a description on the keystrokes details panel. Both are exposed as
 * designer-visible string properties that read and write the text elements directly.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Ixtelin.DataTracking.FrontEnd;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// Interaction logic for ...
    /// used on details panel for keystrokes widget
    /// </summary>
    public partial class RzKeyStrokesDisplayItem : UserControl 
    {
        public RzKeyStrokesDisplayItem()
        {
            // default value when binding to class properties
            this.DataContext = this;
            // Setting DataContext first lets the markup's elements inherit this control as their
            // binding source as soon as they are created.
            this.InitializeComponent();
        }

        [Browsable(true)]
        public string RzTxtValue
        {
            get
            {
                // There is no backing field, so these properties work only after
                // InitializeComponent has created the text elements.
                return this.txtValue.Text;
            }
            set
            {
                this.txtValue.Text = value;
            }
        }

        [Browsable(true)]
        public string RzTxtDescription1
        {
            get
            {
                return this.txtDescription1.Text;
            }
            set
            {
                this.txtDescription1.Text = value;
            }
        }


    }
}
