/*
 * Configuration section with one required OpOrg element holding server IP and organisation id and
 * code.
 */
using System.Configuration;

namespace AlleRel.Common.Config
{
    public sealed class ConfigSectionOpOrg
        : ConfigurationSection
    {
        
        [ConfigurationProperty("OpOrg", IsRequired = true)]
        public ConfigElementOpOrg OpOrg
        {
            get
            {
                return (ConfigElementOpOrg)this["OpOrg"];
            }
        }

    }
}
