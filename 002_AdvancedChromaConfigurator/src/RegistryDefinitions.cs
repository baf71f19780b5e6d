/*
 * Keeps one registry subkey path and two value names in a single place for lookups.
 */
namespace AdvancedChromaConfigurator
{
    public static class RegistryDefinitions
    {
        public static readonly string SYNAPSEKEY = @"Software\Ixtelin\Synapse";
        public static readonly string ENABLEDVALUE = "Enabled";
        public static readonly string LANGUAGEKEYNAME = "LanguageKey";
    }
}
