/*
 * Defines a configuration section with three required child elements, Mysql, SQLServer and Oracle,
 * each holding a connection string and a provider name. Each section property reads its child
 * through the base indexer and casts it to the element type. The connection string attribute is
 * named ConnectionStrCamera in the Mysql element, ConnectionStrPost in the SQLServer element and
 * ConnectionString in the Oracle element, so a configuration file must use those exact names.
 */
using System.Configuration;

namespace AlleRel.Common.Config
{
    /// <summary>
    /// 配置节点类 Mysql
    /// </summary>
    public sealed class ConfigElementMysql
        : ConfigurationElement
    {

        /// <summary>
        /// Read as the attribute "ConnectionStrCamera", not "ConnectionString" as in the Oracle
        /// element.
        /// </summary>
        [ConfigurationProperty("ConnectionStrCamera", IsRequired = true)]
        public string ConnectionStrCamera
        {
            get
            {
                return this["ConnectionStrCamera"].ToString();
            }
            set
            {
                this["ConnectionStrCamera"] = value;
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

    /// <summary>
    /// 配置节点类Oracle
    /// </summary>
    public sealed class ConfigElementOracle
        : ConfigurationElement
    {

        [ConfigurationProperty("ConnectionString", IsRequired = true)]
        public string ConnectionString
        {
            get
            {
                return this["ConnectionString"].ToString();
            }
            set
            {
                this["ConnectionString"] = value;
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

    /// <summary>
    /// 配置节点类DatabaseSection
    /// </summary>
    public sealed class ConfigSectionDatabase
         : ConfigurationSection
    {
        
        // 获取Mysql配置信息
        [ConfigurationProperty("Mysql", IsRequired = true)]
        public  ConfigElementMysql Mysql
        {
            get
            {
                // The cast is valid because the property is declared with this element type, so
                // the configuration system builds a ConfigElementMysql for it.
                return (ConfigElementMysql)this["Mysql"];
            }
        }

        // 获取SQLServer配置信息
        [ConfigurationProperty("SQLServer", IsRequired = true)]
        public  ConfigElementSQLServer SQLServer
        {
            get
            {
                return (ConfigElementSQLServer)this["SQLServer"];
            }

        }

        // 获取Oracle配置信息
        [ConfigurationProperty("Oracle", IsRequired = true)]
        public  ConfigElementOracle Oracle
        {
            get
            {
                return (ConfigElementOracle)this["Oracle"];
            }
        }
    }
}
