/*
 * Wraps ConfigurationManager.AppSettings so that a missing key throws instead of yielding null.
 * The typed getters parse that string and let a FormatException pass to the caller.
 */
using System.Configuration;

namespace AlleRel.Common
{
    /// <summary>
    /// 读取 appSettings 配置项，缺少或格式错误时抛出异常，由调用者处理
    /// </summary>
    public static class ConfigHelper
    {
        public static string GetConfigString(string key)
        {
            string value = ConfigurationManager.AppSettings[key];
            if (value == null)
            {
                throw new ConfigurationErrorsException("appSettings key missing: " + key);
            }
            return value;
        }

        public static bool GetConfigBool(string key)
        {
            // bool.Parse accepts only true or false in any letter case; "1" or "yes" throws
            // FormatException.
            return bool.Parse(GetConfigString(key));
        }

        public static int GetConfigInt(string key)
        {
            return int.Parse(GetConfigString(key));
        }
    }
}
