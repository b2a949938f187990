/*
 * Holds process-wide run information: a static registration flag that other code reads and writes,
 * the program directory for building file paths, and the version type read from the application
 * configuration.
 */
using System;
using System.Configuration;
using System.IO;

namespace CalmeVik.GBMMS.Common
{
    /// <summary>
    /// 程序运行信息
    /// </summary>
    public class DataBaseInfo
    {
        /// <summary>
        /// 产品运行标志
        /// </summary>
        public static bool IsRegister = false;

        /// <summary>
        /// 程序所在目录，以目录分隔符结尾
        /// </summary>
        public static string GetSysPath()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            // The base directory may or may not end with a separator, and adding one lets callers
            // append a file name directly, so "/app" becomes "/app/".
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                path += Path.DirectorySeparatorChar;
            return path;
        }

        /// <summary>
        /// 版本类型（配置项 VerType）
        /// </summary>
        public static string GetVerType()
        {
            // The AppSettings indexer gives null when the configuration has no VerType entry.
            return ConfigurationManager.AppSettings["VerType"];
        }
    }
}
