/*
 * Defines the configuration section that DBVersionHelper.Initialize reads under the name
 * "DBVersionProvider". The section has a "defaultProvider" string attribute and a "providers"
 * element whose entries carry a name and a type. Both properties are built in the constructor and
 * returned by the Properties override, which the base class uses to read and write values.
 */
using System.Configuration;
using System.Configuration.Provider;


namespace GalraNo.DataAccess.DBVersionProvider
{
    public class DBVersionProviderConfig : ConfigurationSection
    {
        private readonly ConfigurationProperty m_defaultProvider;
        private readonly ConfigurationProperty m_providers;
        private System.Configuration.ConfigurationPropertyCollection m_properties;

        public DBVersionProviderConfig()
        {
            m_defaultProvider = new ConfigurationProperty("defaultProvider",
                                               typeof(string), null);

            m_providers =
                new ConfigurationProperty("providers",
                                          typeof(ProviderSettingsCollection),
                                          null);

            // The indexers in DefaultProvider and Providers look values up by these same property
            // objects, so both must be registered here.
            m_properties = new ConfigurationPropertyCollection();
            m_properties.Add(m_providers);
            m_properties.Add(m_defaultProvider);
        }
        [ConfigurationProperty("defaultProvider")]
        public string DefaultProvider
        {
            get
            {
                return (string)base[m_defaultProvider];
            }
            set
            {
                base[m_defaultProvider] = value;

            }
        }
        [ConfigurationProperty("providers")]
        public ProviderSettingsCollection Providers
        {
            get
            {
                // Read-only; each entry's Name and Type are what Initialize turns into the
                // provider-to-assembly table.
                return (ProviderSettingsCollection)base[m_providers];
            }
        }

        protected override System.Configuration.ConfigurationPropertyCollection Properties
        {
            get
            {
                return m_properties;
            }
        }

    }
}
