/*
 * Configuration element with a required connection string and provider name, reached through the
 * SQLServer property of ConfigSectionDatabase.
 */
using System.Configuration;

namespace AlleRel.Common.Config
{
    public class ConfigElementSQLServer : ConfigurationElement
    {
        [ConfigurationProperty("ConnectionStrPost", IsRequired = true)]
        public string ConnectionStrPost
        {
            get
            {
                return this["ConnectionStrPost"].ToString();
            }
            set
            {
                this["ConnectionStrPost"] = value;
            }
        }

        [ConfigurationProperty("Provider", IsRequired = true)]
        public string Provider
        {
            get
            {
                return this["Provider"].ToString();
            }
            set
            {
                this["Provider"] = value;
            }
        }
    }
}
