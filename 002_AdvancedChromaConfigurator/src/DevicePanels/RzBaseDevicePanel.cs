using System.Windows.Controls;

namespace AdvancedChromaConfigurator.DevicePanels
{
    /// <summary>
    /// RzBaseDevicePanel serves as a base type for all device panels.
    /// </summary>
    public abstract class RzBaseDevicePanel : UserControl
    {
        /// <summary>
        /// The host window instance.
        /// </summary>
        protected IRzWindowHost _RzWindowHost;

        /// <summary>
        /// Accesses or modifies the host window instance.
        /// </summary>
        public IRzWindowHost RzWindowHost
        {
            get 
            { 
                return _RzWindowHost; 
            }
            set 
            { 
                // Stores the value as given, null included. Derived panels can also read or assign
                // _RzWindowHost directly without going through this property.
                _RzWindowHost = value; 
            }
        }
    }
}
