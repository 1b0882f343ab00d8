/*
 * Builds local paths for hot-updated Lua scripts and asset bundles under persistentDataPath, and
 * turns XML elements into a map from name to attribute.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace LuaFramework
{
    public static class Util
    {
        /// <summary>
        /// 热更的Lua目录
        /// </summary>
        public static string LuaDirectory
        {
            get { return DataDirectory("lua"); }
        }

        /// <summary>
        /// 热更的资源包目录
        /// </summary>
        public static string BundleDirectory
        {
            get { return DataDirectory("bundle"); }
        }

        static string DataDirectory(string name)
        {
            string dir = Path.Combine(Application.persistentDataPath, name);
            // Runs on every call and does nothing if the folder exists, so callers can write into
            // the returned path at once.
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string GetBundleLocalPathByName(string name)
        {
            return Path.Combine(BundleDirectory, name);
        }

        public static string GetUnityBundleLocalPath(string name)
        {
            return GetBundleLocalPathByName(name);
        }

        /// <summary>
        /// 每个element的name属性 -> attribute的值
        /// </summary>
        public static Dictionary<string, string> GetMapByXml(string content, string element, string attribute)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            foreach (XElement e in XDocument.Parse(content).Descendants(element))
            {
                // A later element with the same name overwrites an earlier one. A missing name
                // attribute gives a null key, which the indexer rejects with an exception. A
                // missing value attribute stores null.
                map[(string)e.Attribute("name")] = (string)e.Attribute(attribute);
            }
            return map;
        }
    }
}
