using System;
using Microsoft.Win32;
using System.IO;
using Ixtelin.DataTracking.Common;

namespace Ixtelin.DataTracking.Common
{
    /// <summary>
    /// Analytics Settings awareness
    /// </summary>
    public sealed class AnalyticsSettings
    {
        /// <summary>
        /// A single instance, created eagerly. Every static member goes through it, and rm and
        /// monitor stay null until Initialize runs, so calling any getter or stop method earlier
        /// throws.
        /// </summary>
        static readonly AnalyticsSettings instance = new AnalyticsSettings();

        /// <summary>
        /// A cached copy of the enabled value, used only to detect changes. Initialize overwrites
        /// it with the value from the registry.
        /// </summary>
        private string AnalyticsEnabledValue = "-1";
        RegistryManager rm ;
        RegistryUtils.RegistryMonitor monitor;
             /// <summary>
        /// delegate for analytics enabled changes
        /// </summary>
        /// <param name="AnalyticsEnabled">Is analytics enabled</param>
        public delegate void AnalyticsEnabledDelegate(bool AnalyticsEnabled);
      /// <summary>
        /// Event if analytics enabled setting changes
        /// </summary>
        public static event AnalyticsEnabledDelegate OnAnalyticsEnabledChange;

        /// <summary>
        /// Constructor
        /// </summary>
        private AnalyticsSettings()
        {

        }
        /// <summary>
        /// Destructor
        /// </summary>
        ~AnalyticsSettings()
        {
            
        }
          
        /// <summary>
        /// Static Initializer
        /// </summary>
        /// <returns>void</returns>
        public static void Initialize()
        {
              instance.rm = new RegistryManager();
             // The value is read before the monitor starts, so the first change event compares
             // against the current setting.
             instance.AnalyticsEnabledValue = instance.rm.GetSettings(RegistryDefinitions.ENABLEDVALUE);

              // Any change under this key triggers a re-read, but only a change of the enabled
              // value raises the event.
              instance.monitor = new RegistryUtils.RegistryMonitor(@"HKEY_LOCAL_MACHINE\SOFTWARE\Ixtelin\Synapse\Analytics");
              instance.monitor.RegChanged +=
        new EventHandler(instance.OnRegChanged);
              instance.monitor.Start();

        }
        /// <summary>
        /// Event if the monitored registry key has changed
        /// </summary>
        private void OnRegChanged(object sender, EventArgs e)
        {
              string AnalyticsEnabled = instance.rm.GetSettings(RegistryDefinitions.ENABLEDVALUE);
              // The event fires only when the value actually changed. It is true only for the
              // exact string "1"; any other value, including a missing one, counts as disabled.
              if (AnalyticsEnabledValue != AnalyticsEnabled)
              {
                AnalyticsEnabledValue = AnalyticsEnabled;
                if (OnAnalyticsEnabledChange != null)
                {
                    OnAnalyticsEnabledChange(AnalyticsEnabledValue == "1" ? true : false);
                }
              
              }
        }
        /// <summary>
        /// Stop the registry monitor if needed.
        /// </summary>
        public static void Deinitialize()
        {
              // Same effect as StopMonitor.
              instance.monitor.Stop();
        }
        /// <summary>
        /// Stop the registry monitor if needed.
        /// </summary>
        public static void StopMonitor()
        {
              instance.monitor.Stop();
        }
        /// <summary>
        /// Tells if analytics is enabled
        /// </summary>
        /// <returns></returns>
        public static bool IsAnalyticsEnabled()
        {
            // Reads the registry on every call instead of using the cached value, so it also
            // reflects changes made before the monitor noticed them.
            string AnalyticsEnabled = instance.rm.GetSettings(RegistryDefinitions.ENABLEDVALUE);
            if ("1" == AnalyticsEnabled)
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }
        /// <summary>
        /// User Path for current user
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentUserPath()
        {
            string currentUserPath =  instance.rm.GetSettings(RegistryDefinitions.CURRENTUSERPATHVALUE);
            
            return currentUserPath;
        }

        /// <summary>
        /// User for current user
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentUser()
        {
            return instance.rm.GetSettings(RegistryDefinitions.CURRENTUSERVALUE);
        }

        /// <summary>
        /// User Url for current user
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentUserUrl()
        {
            return instance.rm.GetSettings(RegistryDefinitions.CURRENTUSERURLVALUE);
        }

        /// <summary>
        /// User Code for current user
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentUserCode()
        {
            return instance.rm.GetSettings(RegistryDefinitions.CURRENTUSERCODE);
        }

        /// <summary>
        /// User's NickName for current user
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentUserNickName()
        {
            return instance.rm.GetSettings(RegistryDefinitions.NICKNAME);
        }
        /// <summary>
        /// User's SID for current user
        /// </summary>
        /// <returns></returns>
        public static string GetSID()
        {
            return instance.rm.GetSettings(RegistryDefinitions.SID);
        }
        /// <summary>
        /// Gets Measurement System user has opted
        /// </summary>
        /// <returns></returns>
        public static MeasurementSystemType GetMeasurementSystem()
        {
              string MeasurementUnits = instance.rm.GetSettings(RegistryDefinitions.MEASUREMENTSYSTEM);
              return GetMeasurementType(MeasurementUnits);
              
        }
        /// <summary>
        /// Gets the measurement type
        /// </summary>
        /// <param name="SystemUnitValue"></param>
        /// <returns></returns>
        private static MeasurementSystemType GetMeasurementType(string SystemUnitValue)
        {
            // Only "1" and "2" are recognised. A null, empty or any other value gives Unknown.
            switch (SystemUnitValue)
            {
                case "1": // Metric
                      return MeasurementSystemType.Metric;
                case "2": // Imperial
                    return MeasurementSystemType.Imperial;
                default:
                    return MeasurementSystemType.Unknown;

            }

        }
    }
}
