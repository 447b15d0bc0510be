/*
 * Reads and writes appSettings entries in the executable's own configuration file and mirrors the
 * data-source and bind-address entries into SysEnv. Every read and every write reopens the
 * configuration, so a saved value is seen by the next call without a restart. Each setter saves
 * and then calls the matching getter, which keeps SysEnv in step with the file.
 */
using System;
using System.Configuration;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 读写应用程序配置(appSettings)
    /// </summary>
    public static class ConfigHelper
    {
        private static string getValue(string key, string defValue)
        {
            KeyValueConfigurationElement item = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key];
            // A missing key and an empty value both yield defValue, so an entry whose default is
            // not empty cannot be read back as empty.
            return item == null || item.Value == "" ? defValue : item.Value;
        }

        public static void setValue(string key, string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[key] == null)
                config.AppSettings.Settings.Add(key, value);
            else
                config.AppSettings.Settings[key].Value = value;
            // Modified mode writes only the changed sections. Each setValue call saves separately,
            // so a setter that stores two keys saves twice.
            config.Save(ConfigurationSaveMode.Modified);
        }

        //数据源及连接串
        public static string getConnectionString()
        {
            // The value is upper-cased so that a file spelling such as "mysql" still matches the
            // "MYSQL" item in DlgSetConn.
            SysEnv.DataSourse = getValue("DataSourse", "SQLITE").ToUpper();
            SysEnv.ConnString = getValue("ConnString", "");
            return SysEnv.ConnString;
        }

        public static void setConnectionString(string dataSourse, string connString)
        {
            setValue("DataSourse", dataSourse);
            setValue("ConnString", connString);
            // The values are re-read after saving so SysEnv holds the normalised, upper-cased
            // source.
            getConnectionString();
        }

        //服务地址及端口
        public static string getLocalIP()
        {
            SysEnv.ServerIP = getValue("ServerIP", "127.0.0.1");
            SysEnv.SocketPort = getValue("SocketPort", "1103");
            return SysEnv.ServerIP;
        }

        public static void setLocalIP(string ip, string port)
        {
            setValue("ServerIP", ip);
            setValue("SocketPort", port);
            getLocalIP();
        }

        public static string getWebHostPort()
        {
            return getValue("WebHostPort", "8080");
        }

        public static string getCenterServerIP()
        {
            return getValue("CenterServerIP", "");
        }

        public static void setCenterServerIP(string ip)
        {
            setValue("CenterServerIP", ip);
        }
    }
}
