/*
 * One configuration element with required SerVerIP, OpOrgId and OpOrgCode string attributes;
 * ConfigSectionOpOrg exposes it through its OpOrg property.
 */
using System.Configuration;

namespace AlleRel.Common.Config
{
    public sealed class ConfigElementOpOrg: ConfigurationElement
    {
        
        /// <summary>
        /// Attribute names must match as written, including the mixed-case "SerVerIP".
        /// </summary>
        [ConfigurationProperty("SerVerIP", IsRequired = true)]
        public string SerVerIP
        {
            get
            {
                return this["SerVerIP"].ToString();
            }
            set
            {
                this["SerVerIP"] = value;
            }
        }

        [ConfigurationProperty("OpOrgId", IsRequired = true)]
        public string OpOrgId
        {
            get
            {
                return this["OpOrgId"].ToString();
            }
            set
            {
                this["OpOrgId"] = value;
            }
        }

        [ConfigurationProperty("OpOrgCode", IsRequired = true)]
        public string OpOrgCode
        {
            get
            {
                return this["OpOrgCode"].ToString();
            }
            set
            {
                this["OpOrgCode"] = value;
            }
        }
        
    }
}
