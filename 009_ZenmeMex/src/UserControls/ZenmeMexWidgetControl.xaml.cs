/*
 * A statistics tile where Mode selects which icon path is visible and which hidden label text
 * block is copied into the visible label, and Value fills the number text. The constructor
 * registers the icon paths in _AvailablePaths before the first UpdateMode call. Every later Mode
 * assignment reruns UpdateMode, so at most one path stays visible. For the distance and wheel
 * modes, Value converts its input through RzUiHelper.ConvertCmToDisplayUnit using the IsMetric
 * flag and appends the returned unit to the label. IsMetric must therefore be set before Value for
 * the unit to match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// Interaction logic for ZenmeMexWidgetControl.xaml
    /// </summary>
    public partial class ZenmeMexWidgetControl : UserControl
    {
        /// <summary>
        /// Every icon path that UpdateMode toggles; a path not added here is never shown or hidden
        /// by mode changes.
        /// </summary>
        private List<Path> _AvailablePaths = new List<Path>();

        private StatsWidgetMode _Mode;
        [Browsable(true)]
        public StatsWidgetMode Mode
        {
            get { return _Mode; }
            set 
            { 
                _Mode = value;
                // Runs on each assignment, even when the mode is unchanged, and resets the label
                // to the mode's base text, dropping any unit that Value appended.
                UpdateMode();
            }
        }

        [Browsable(true)]
        public string Value
        {
            get { return txtValue.Text; }
            set 
            {
                // String.Compare returns 0 only on an exact match, so the input "-1" shows "0" and
                // skips both the design-mode check and the unit conversion.
                if (0 == String.Compare(value,"-1"))
                {
                    txtValue.Text = "0";
                    return;
                }

                // At design time the value text is left unchanged.
                if (DesignerProperties.GetIsInDesignMode(this) == false)
                {
                    string stringValue, unit;
                    // Both outputs come from the current _isMetric and are used only by the three
                    // unit-bearing cases below.
                    RzUiHelper.ConvertCmToDisplayUnit(value, out stringValue, out unit, _isMetric);

                    switch (_Mode)
                    {
                        case StatsWidgetMode.Distance:
                            txtValue.Text = stringValue;
                            // The label is rebuilt from the base label before the unit is
                            // appended, so repeated Value sets do not stack units.
                            this.txtLabel.Text = this.txtLabelDistance.Text;
                            this.txtLabel.Text += unit;
                            break;
                        case StatsWidgetMode.KeystrokeDistance:
                            txtValue.Text = stringValue;
                            this.txtLabel.Text = this.txtLabelKeystrokeDistance.Text;
                            this.txtLabel.Text += unit;
                            break;
                        case StatsWidgetMode.MouseWheel:
                            txtValue.Text = stringValue;
                            this.txtLabel.Text = this.txtLabelMouseWheel.Text;
                            this.txtLabel.Text += unit;
                            break;
                        // Every other mode shows the raw input text without conversion.
                        default:
                            txtValue.Text = value;
                            break;
                    }
                }  
            }
        }

        /// <summary>
        /// Read only when Value is set, so changing it does not refresh a value that is already
        /// displayed.
        /// </summary>
        private bool _isMetric = false;

        public bool IsMetric
        {
            set
            {
                _isMetric = value;
            }
        }
        public ZenmeMexWidgetControl()
        {
            InitializeComponent();
            Background = System.Windows.Media.Brushes.Transparent;

            _AvailablePaths.Add(pathprofile);
            _AvailablePaths.Add(pathmacro);
            _AvailablePaths.Add(pathmouseclicks);
            _AvailablePaths.Add(pathmouse_wheel_rotation);
            _AvailablePaths.Add(pathkeystroke);
            _AvailablePaths.Add(pathdistance);
            _AvailablePaths.Add(pathkeymaps);

            // Applies the enum's default value held in _Mode, so the initial icon and label match
            // before any Mode assignment.
            UpdateMode();
        }


        private void UpdateMode()
        {
            // Stays null for a mode with no case; then the loop below hides every path and the
            // label keeps its previous text.
            Path path = null;
            switch (_Mode)
            {
                case StatsWidgetMode.Profile:
                    path = pathprofile;
                    this.txtLabel.Text = this.txtLabelProfileSwitch.Text;
                    break;

                case StatsWidgetMode.Macro:
                    path = pathmacro;
                    this.txtLabel.Text = this.txtLabelMacro.Text;
                    break;

                case StatsWidgetMode.MouseClick:
                    path = pathmouseclicks;
                    this.txtLabel.Text = this.txtLabelMouseClick.Text;
                    break;

                case StatsWidgetMode.Distance:
                    path = pathdistance;
                    this.txtLabel.Text = this.txtLabelDistance.Text;
                    break;

                case StatsWidgetMode.KeystrokeDistance:
                    // Reuses the distance icon, so two modes map to pathdistance.
                    path = pathdistance;
                    this.txtLabel.Text = this.txtLabelKeystrokeDistance.Text;
                    break;

                case StatsWidgetMode.MouseWheel:
                    path = pathmouse_wheel_rotation;
                    this.txtLabel.Text = this.txtLabelMouseWheel.Text;
                    break;

                case StatsWidgetMode.Keystroke:
                    path = pathkeystroke;
                    this.txtLabel.Text = this.txtLabelKeystroke.Text;
                    break;

                case StatsWidgetMode.Keymaps:
                    path = pathkeymaps;
                    this.txtLabel.Text = this.txtLabelKeymaps.Text;
                    break;

            }
            // Compares references against the selected path; every other path becomes Hidden,
            // which keeps its layout space instead of collapsing.
            foreach (var tempPath in _AvailablePaths)
            {
                if (path == tempPath)
                    tempPath.Visibility = Visibility.Visible;
                else
                    tempPath.Visibility = Visibility.Hidden;
            }
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
        }

    }

}
