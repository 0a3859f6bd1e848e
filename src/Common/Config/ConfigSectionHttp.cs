/*
 * Configuration section with one required Url child element whose required Value attribute holds
 * the address as text; the section reads it by casting its base indexer entry.
 */
using System.Configuration;

namespace AlleRel.Common.Config
{

    public sealed class ConfigElementHttpUrl
        : ConfigurationElement
    {

        [ConfigurationProperty("Value", IsRequired = true)]
        public string Value
        {
            get
            {
                return this["Value"].ToString();
            }
            set
            {
                this["Value"] = value;
            }
        }

    }

    public sealed class ConfigSectionHttp
         : ConfigurationSection
    {

        [ConfigurationProperty("Url", IsRequired = true)]
        public ConfigElementHttpUrl Url
        {
            get
            {
                return (ConfigElementHttpUrl)this["Url"];
            }
        }
    }
}
