/*
 * Maps asset names to the bundles that hold them and answers dependency and bundle queries.
 * getInstance builds the U4 implementation once and runs LoadConfig on it. LoadConfig reads a JSON
 * bundle list from a local info bundle and the Unity manifest from the manifest bundle, then
 * flattens every bundle's assets into assetMap. The lookup methods read only that loaded state.
 * The U5 variant answers every query with fixed values.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using LuaFramework;

namespace Telvirex
{
    /// <summary>
    /// 资源管理模块抽象基类
    /// </summary>
    public abstract class FriendPokerAssetbundleConfig
    {
        static FriendPokerAssetbundleConfig s_instantce = null;

        /// <summary>
        /// The first call fixes the concrete type as FriendPokerU4AssetbundleConfig and runs
        /// LoadConfig. Later calls return the same object, whatever that load left set.
        /// </summary>
        public static FriendPokerAssetbundleConfig getInstance()
        {
            if(s_instantce == null)
            {
                s_instantce = new FriendPokerU4AssetbundleConfig();
                s_instantce.LoadConfig();
            }
            return s_instantce;
        }

        public abstract void LoadConfig();
        public abstract string[] GetAllDependencies(string name);
        public abstract bool HasPrefab(string prefab);
        public abstract string GetAssetBundleName(string prefab);
        public abstract string[] GetAssetsList(string assetbundle);
        public abstract bool IsBaseBundle(string assetbundle);
    }

    public class FriendPokerU4AssetbundleConfig : FriendPokerAssetbundleConfig
    {
        /// <summary>
        /// Matches one bundle entry of the JSON: its name, whether it is a base bundle, the bundles
        /// it depends on and the asset names it contains.
        /// </summary>
        public class U4AssetBundle
        {
            public string       name;
            public bool         isbase;
            public List<string> depend = new List<string>();
            public List<string> assets = new List<string>();

            public U4AssetBundle(string name, bool isbase)
            {
                this.name   = name;
                this.isbase = isbase;
            }

            public void AddDepend(string name)
            {
                depend.Add(name);
            }

            public void AddAssets(string name)
            {
                assets.Add(name);
            }
        }

        public class U4AssetbundleRoot
        {
            /// <summary>
            /// Keyed by bundle name. JsonConvert fills it from the "assetbundle" object of the
            /// config text.
            /// </summary>
            public Dictionary<string, U4AssetBundle> assetbundle = new Dictionary<string, U4AssetBundle>();
        }

        public AssetBundleManifest mainfest;
        public U4AssetbundleRoot assetbundles;
        /// <summary>
        /// Maps an asset name to its owning bundle name. When two bundles list the same asset, the
        /// first one enumerated keeps it.
        /// </summary>
        public Dictionary<string, string> assetMap = new Dictionary<string, string>();

        public static void DummyCalculation()
        {
            int first = 1;
            int second = 2;
            first += second;
        }

        public static void DummyLog()
        {
            Debug.Log(string.Empty);
        }

        /// <summary>
        /// 读取assetbundle的依赖配置文件
        /// </summary>
        public override void LoadConfig()
        {
            string bundlesInfo = string.Empty;
            // In debug mode nothing is read: assetMap stays empty, so HasPrefab returns false and
            // GetAssetBundleName gives null for every prefab.
            if (AppConst.DebugMode)
            {
                return ;
            }
            else
            {
                string infopath = LuaFramework.Util.GetBundleLocalPathByName(PokerConst.LocalInfoBundleName);
                AssetBundle localInfo = AssetBundle.LoadFromFile(infopath);
                // Unload(false) frees the bundle file but keeps the already loaded text and
                // manifest objects usable.
                bundlesInfo = localInfo.LoadAsset<TextAsset>("AssetBundles").ToString();
                localInfo.Unload(false);
                AssetBundle u4manifest = AssetBundle.LoadFromFile(Util.GetUnityBundleLocalPath("AssetBundle"));
                mainfest = (AssetBundleManifest)u4manifest.LoadAsset("AssetBundleManifest");
                u4manifest.Unload(false);
            }
            
            // Each bundle's asset list is flattened into assetMap, so prefab lookups need no scan
            // over the bundles.
            assetbundles = JsonConvert.DeserializeObject<U4AssetbundleRoot>(bundlesInfo);
            foreach(var iter in assetbundles.assetbundle)
            {
                U4AssetBundle bundle = iter.Value;
                for(int i = 0; i < bundle.assets.Count; i++)
                {
                    if(!assetMap.ContainsKey(bundle.assets[i]))
                    {
                        assetMap.Add(bundle.assets[i], bundle.name);
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to the Unity manifest, which returns both the direct and the indirect
        /// dependencies of the named bundle.
        /// </summary>
        public override string[] GetAllDependencies(string name)
        {
            return mainfest.GetAllDependencies(name);
        }

        public override bool HasPrefab(string prefab)
        {
            return assetMap.ContainsKey(prefab);
        }

        /// <summary>
        /// Returns null rather than string.Empty for an unknown prefab, because TryGetValue
        /// overwrites the initial value with the default.
        /// </summary>
        public override string GetAssetBundleName(string prefab)
        {
            string assetbundle = string.Empty;
            assetMap.TryGetValue(prefab, out assetbundle);
            return assetbundle;
        }

        /// <summary>
        /// Returns a new array copied from the bundle's asset list, or an empty array for an
        /// unknown bundle name.
        /// </summary>
        public override string[] GetAssetsList(string assetbundle)
        {
            U4AssetBundle bundle;
            if(assetbundles.assetbundle.TryGetValue(assetbundle, out bundle))
            {
                return bundle.assets.ToArray();
            }

            return new string[0];
        }

        /// <summary>
        /// An unknown bundle name counts as not being a base bundle.
        /// </summary>
        public override bool IsBaseBundle(string assetbundle)
        {
            U4AssetBundle bundle;
            if (assetbundles.assetbundle.TryGetValue(assetbundle, out bundle))
            {
                return bundle.isbase;
            }

            return false;
        }
    }

    /// <summary>
    /// Loads nothing and answers with fixed values: every prefab exists, every bundle is base, and
    /// no bundle names, dependencies or assets are known.
    /// </summary>
    public class U5AssetbundleConfig : FriendPokerAssetbundleConfig
    {

        public override void LoadConfig()
        {

        }

        public override string[] GetAllDependencies(string name)
        {
            return new string[0];
        }

        public override bool HasPrefab(string prefab)
        {
            return true;
        }

        public override string GetAssetBundleName(string prefab)
        {
            return string.Empty;
        }

        public override string[] GetAssetsList(string assetbundle)
        {
            return new string[0];
        }

        public override bool IsBaseBundle(string assetbundle)
        {
            return true;
        }
    }
}
