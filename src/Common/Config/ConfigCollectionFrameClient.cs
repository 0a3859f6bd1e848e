/*
 * Collection of FrameClient entries from configuration; each element becomes a
 * ConfigElementFrameClient identified by its Id.
 */
using System.Configuration;

namespace AlleRel.Common.Config
{
    [ConfigurationCollection(typeof(ConfigElementFrameClient), AddItemName = "FrameClient")]
    public class ConfigCollectionFrameClient : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ConfigElementFrameClient();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            ConfigElementFrameClient  frame = element as ConfigElementFrameClient;
            // The Id attribute is the key the collection uses to tell entries apart.
            return frame.Id;
        }
    }
}
