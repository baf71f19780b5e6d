/*
 * Reads and writes string values under the 32-bit registry view of HKEY_LOCAL_MACHINE, which on
 * 64-bit Windows is the redirected WOW6432Node view. RegistryDefinitions holds the key paths and
 * value names. Each instance getter passes one key path to the private GetRegistryValue. That
 * method returns a DWORD as decimal text, a String value as is, and an empty string for any other
 * kind, a missing key or value, or an exception. Every read is logged with its caller tag and
 * result. WriteAnalyticsSettings creates the analytics key when it is absent and reports success
 * as a bool instead of throwing.
 */
using System;
using System.Linq;
using System.Security.Principal;
using Ixtelin.DataTracking.Logs;
using Microsoft.Win32;

namespace Ixtelin.DataTracking.Common
{
    public static class RegistryDefinitions
    {
        public static readonly string SYNAPSEKEY  = @"Software\Ixtelin\Synapse";
        public static readonly string ANALYTICSKEY = @"Software\Ixtelin\Synapse\Analytics";
        public static readonly string BIOSKEY = @"HARDWARE\DESCRIPTION\System\BIOS";
        public static readonly string SYSTEMSKU = "SystemSKU";
        public static readonly string ENABLEDVALUE = "Enabled";
        public static readonly string CURRENTUSERPATHVALUE = "CurrentUserPath";
        public static readonly string CURRENTUSERVALUE = "CurrentUser";
        
        public static readonly string CURRENTUSERURLVALUE = "CurrentUserUrl";
        public static readonly string MEASUREMENTSYSTEM = "Units";

        public static readonly string CURRENTUSERCODE = "CurrentUserCode";
        public static readonly string DELETEDGAME = "DeletedGame";

        public static readonly string NICKNAME = "NickName";
        public static readonly string LANGUAGEKEYNAME = "LanguageKey";

        public static readonly string SID = "SId";  

    }

    public class RegistryManager
    {
        /// <summary>
        /// callerid only labels the log lines. Example: a DWORD of 5 returns "5", while a
        /// MultiString or Binary value returns "". After an exception, both the failure line and
        /// the normal result line are logged, the second one with an empty value.
        /// </summary>
        static string GetRegistryValue(RegistryHive basekey, string subkey, string name, string callerid)
        {
            string value = "";

            try
            {
                using (RegistryKey localMachineKey = RegistryKey.OpenBaseKey(basekey, RegistryView.Registry32))
                {
                    if (localMachineKey != null)
                    {
                        using (RegistryKey analyticsKey = localMachineKey.OpenSubKey(subkey, false))
                        {
                            // Checking GetValueNames first means GetValueKind is called only for a
                            // name that exists; for an absent name it would throw.
                            if (analyticsKey != null && analyticsKey.GetValueNames().Contains(name))
                            {
                                RegistryValueKind rk = analyticsKey.GetValueKind(name);
                                switch (rk)
                                {
                                    case RegistryValueKind.MultiString:
                                        string[] list = (string[])analyticsKey.GetValue(name);
                                        break;

                                    case RegistryValueKind.Binary:
                                        byte[] list1 = (byte[])analyticsKey.GetValue(name);
                                        break;
                                    
                                    case RegistryValueKind.DWord:
                                        // GetValue returns a DWORD as a signed int, so 0xFFFFFFFF
                                        // comes back as "-1".
                                        int dwordValue = (int)analyticsKey.GetValue(name);
                                        value = dwordValue.ToString();
                                        break;
                                                                  
                                    case RegistryValueKind.String:
                                        value = (string)analyticsKey.GetValue(name);
                                        break;

                                    default:
                                        break;
                                }
                            }
                        }

                    }
                }
            }
            catch
            {
                ZallaRio.WriteLine("RegistryManager " + callerid + " [" + name + ": failed ]");
            }
                
            ZallaRio.WriteLine("RegistryManager " + callerid + " [" + name + ":" + value + "]");
            return value;

        }

        public string GetSettings(string name)
        {
            // Reads from the analytics subkey; an absent value gives "".
            return GetRegistryValue(RegistryHive.LocalMachine, RegistryDefinitions.ANALYTICSKEY, name, "GetSettings");
        }

        public string GetHardwareSetting(string name)
        {
            // Reads a value from the BIOS description key, for example the name held in SYSTEMSKU.
            return GetRegistryValue(RegistryHive.LocalMachine, RegistryDefinitions.BIOSKEY, name, "GetHardwareSetting");
        }

        public int GetSynapseLanguageValue()
        {
            string val = GetRegistryValue(RegistryHive.LocalMachine, RegistryDefinitions.SYNAPSEKEY, RegistryDefinitions.LANGUAGEKEYNAME, "GetSynapseLanguageValue");
            int ret = 1033;            
            // TryParse sets ret to 0 when it fails. That is why the fallback below returns the
            // literal and not ret, so an empty or non-numeric value still gives 1033.
            if (Int32.TryParse(val, out ret))
            {
                return ret;
            }

            return 1033; //1033 - English US
        }

        /// <summary>
        /// SetValue with a string stores a REG_SZ value. This needs write access to HKLM, and any
        /// exception, such as access denied, is logged and returns false.
        /// </summary>
        public static bool WriteAnalyticsSettings(string valuename, string value)
        {
            
            try
            {
                // CreateSubKey opens the analytics key, or creates it and any missing parents,
                // with write access.
                using (RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(RegistryDefinitions.ANALYTICSKEY))
                {
                    rk.SetValue(valuename, value);
                    rk.Close();
                    return true;
                }
            }
            catch(Exception e)
            {
                ZallaRio.WriteLine(DateTime.Now, "ERROR: Could not write to registry: " + valuename + ", " + e.Message);
            }

            return false;
        }

    }
   
}
