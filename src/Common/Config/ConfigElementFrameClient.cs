/*
 * One frame client entry: an Id that serves as the collection key plus required IP, Port and
 * ParserName attributes, each exposed as a string.
 */
using System.Configuration;

namespace AlleRel.Common.Config
{
    public class ConfigElementFrameClient : ConfigurationElement
    {
        /// <summary>
        /// Id is the key but, unlike the other three attributes, is not marked required.
        /// </summary>
        [ConfigurationProperty("Id", IsKey = true)] 
        public string Id
        {
            get
            {
                return (string)this["Id"];
            }
            set
            {
                this["Id"] = value;
            }
        }

        [ConfigurationProperty("IP", IsRequired = true)]
        public string IP
        {
            get
            {
                return this["IP"].ToString();
            }
            set
            {
                this["IP"] = value;
            }
        }

        [ConfigurationProperty("Port", IsRequired = true)]
        public string Port
        {
            get
            {
                // Port is kept as text, so a caller must parse it into a number itself.
                return this["Port"].ToString();
            }
            set
            {
                this["Port"] = value;
            }
        }

        [ConfigurationProperty("ParserName", IsRequired = true)]
        public string ParserName
        {
            get
            {
                return this["ParserName"].ToString();
            }
            set
            {
                this["ParserName"] = value;
            }
        }
    }
}
