/*
 * Reads a value from the 32-bit registry view as a string, which the public method parses into the
 * Synapse language value, falling back to 1033 when that fails.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixtelin.DataTracking.Logs;
using Microsoft.Win32;
using Ixtelin.ChromaCoreManager.Common;

namespace AdvancedChromaConfigurator
{
    public class RzRegistryManager
    {
        #region Private Methods
        /// <summary>
        /// Returns the value as text: strings as stored, DWORDs in decimal, and an empty string
        /// when the key or value is missing or of another kind; each call is logged with the caller
        /// id.
        /// </summary>
        private static string GetRegistryValue(RegistryHive basekey, string subkey, string name, string callerid) {
            string str = "";
            try {
                // Registry32 selects the 32-bit view, so on 64-bit Windows redirected keys are
                // read from their 32-bit location.
                using(RegistryKey baseKey = RegistryKey.OpenBaseKey(basekey, RegistryView.Registry32)) {
                    if(baseKey != null) {
                        using(RegistryKey subKey = baseKey.OpenSubKey(subkey)) {
                            if(subKey != null && subKey.GetValueNames().Contains(name)) {
                                switch(subKey.GetValueKind(name)) {
                                case RegistryValueKind.String:
                                    str = (string)subKey.GetValue(name);
                                    break;
                                case RegistryValueKind.DWord:
                                    int dwordValue = (int)subKey.GetValue(name);
                                    str = dwordValue.ToString();
                                    break;
                                case RegistryValueKind.MultiString:
                                    break;
                                case RegistryValueKind.Binary:
                                    break;
                                            
                                }                        
                            }
                        }
                    }
                }
            }
            catch
            {
                // An exception leaves str as it was, and the line below then logs a second entry
                // with that value.
                ZallaRio.WriteLine("RegistryManager " + callerid + " [" + name + ": failed ]");
            }

            ZallaRio.WriteLine("RegistryManager " + callerid + " [" + name + ":" + str + "]");

            return str;
        }
        #endregion


        #region Public Methods
        public static int GetSynapseLanguageValue() {
            string registryValue = RzRegistryManager.GetRegistryValue(RegistryHive.LocalMachine, RegistryDefinitions.SYNAPSEKEY, RegistryDefinitions.LANGUAGEKEYNAME, nameof(GetSynapseLanguageValue));
            int result = 1033;
            // TryParse sets result to 0 on failure, so the fallback has to be returned explicitly;
            // an empty string from the lookup ends there too.
            if (int.TryParse(registryValue, out result))
                return result;
            return 1033;
        }
        #endregion
    }
}
