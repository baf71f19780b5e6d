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
        private static string GetRegistryValue(RegistryHive basekey, string subkey, string name, string callerid) {
            string str = "";
            try {
                using(RegistryKey registryKey1 = RegistryKey.OpenBaseKey(basekey, RegistryView.Registry32)) {
                    if(registryKey1 != null) {
                        using(RegistryKey registryKey2 = registryKey1.OpenSubKey(subkey)) {
                            if(registryKey2 != null && ((IEnumerable<string>)registryKey2.GetValueNames()).Contains<string>(name)) {
                                switch(registryKey2.GetValueKind(name)) {
                                case RegistryValueKind.String:
                                    str = (string)registryKey2.GetValue(name);
                                    break;
                                case RegistryValueKind.DWord:
                                    int num = (int)registryKey2.GetValue(name);
                                    str = num.ToString();
                                    break;
                                case RegistryValueKind.MultiString:
                                    string[] strArray = (string[])registryKey2.GetValue(name);
                                    break;
                                case RegistryValueKind.Binary:
                                    byte[] numArray = (byte[])registryKey2.GetValue(name);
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

            ZallaRio.WriteLine("RegistryManager " + callerid + " [" + name + ":" + str + "]");

            return str;
        }
        #endregion


        #region Public Methods
        public static int GetSynapseLanguageValue() {
            string registryValue = RzRegistryManager.GetRegistryValue(RegistryHive.LocalMachine, RegistryDefinitions.SYNAPSEKEY, RegistryDefinitions.LANGUAGEKEYNAME, nameof(GetSynapseLanguageValue));
            int result = 1033;
            if (int.TryParse(registryValue, out result))
                return result;
            return 1033;
        }
        #endregion
    }
}
