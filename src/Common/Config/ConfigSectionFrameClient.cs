/*
 * Configuration section whose FrameClient child elements are read as the FrameClients collection.
 */
using System.Configuration;

namespace AlleRel.Common.Config
{
    public class ConfigSectionFrameClient
     : ConfigurationSection
    {
        /// <summary>
        /// The empty name with IsDefaultCollection lets FrameClient elements sit directly inside
        /// the section.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public ConfigCollectionFrameClient FrameClients
        {
            get
            {
                return (ConfigCollectionFrameClient)this[""];
            }
        }
    }
}
