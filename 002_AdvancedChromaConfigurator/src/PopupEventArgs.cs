/*
 * Carries a user control and a popup flag as event data, so a handler receives the control
 * together with whether it is to be shown as a popup.
 */
using System;
using System.Windows.Controls;

namespace AdvancedChromaConfigurator
{
    public class PopupEventArgs : EventArgs
    {
        /// <summary>
        /// Both values stay settable through their properties after construction.
        /// </summary>
        public PopupEventArgs(UserControl uc, bool _bPopup)
        {
            this._uc     = uc;
            this.bPopup = _bPopup;
        }

        private UserControl _uc;
        public UserControl UC {
            get {
                return this._uc;
            }

            set {
                _uc = value;
            }
        }

        private bool _bPopup;
        public bool bPopup
        {
            get
            {
                return this._bPopup;
            }

            set
            {
                this._bPopup = value;
            }
        }
    }
}
