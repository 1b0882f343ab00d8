/*
 * Loads each asset from an asset bundle or from Resources, depending on whether
 * FriendPokerAssetbundleConfig lists its path. Each bundle is loaded from the local bundle folder
 * on first use, after its dependencies, and cached by name until OnRelease unloads them all and
 * drops the singleton.
 */
using System.Collections.Generic;
using UnityEngine;
using LuaFramework;

namespace Telvirex
{
    /// <summary>
    /// 资源加载：配置里有的预制体从资源包加载，其余从Resources
    /// </summary>
    public class ResourceManager
    {
        static ResourceManager s_instance = null;
        Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

        public static ResourceManager getInstance()
        {
            if (s_instance == null)
            {
                s_instance = new ResourceManager();
            }
            return s_instance;
        }

        public Object Load(string path)
        {
            FriendPokerAssetbundleConfig config = FriendPokerAssetbundleConfig.getInstance();
            if (config.HasPrefab(path))
            {
                // LoadAsset gets the same path that matched the prefab in the config.
                return LoadBundle(config.GetAssetBundleName(path)).LoadAsset(path);
            }
            return Resources.Load(path);
        }

        AssetBundle LoadBundle(string name)
        {
            AssetBundle bundle;
            if (!bundles.TryGetValue(name, out bundle))
            {
                // Dependencies load first, recursively; each is cached once loaded, so later
                // requests reuse it.
                foreach (string depend in FriendPokerAssetbundleConfig.getInstance().GetAllDependencies(name))
                {
                    LoadBundle(depend);
                }
                bundle = AssetBundle.LoadFromFile(Util.GetBundleLocalPathByName(name));
                bundles.Add(name, bundle);
            }
            return bundle;
        }

        public static string LoadTextAsset(string path)
        {
            // A missing path gives null and .text throws; an asset of another type fails the cast.
            return ((TextAsset)Resources.Load(path)).text;
        }

        public static string LoadTextAssetBundle(string bundlePath, string assetName)
        {
            AssetBundle bundle = AssetBundle.LoadFromFile(bundlePath);
            string text = bundle.LoadAsset<TextAsset>(assetName).text;
            // Unload(true) also frees the loaded TextAsset; the string already read stays usable.
            bundle.Unload(true);
            return text;
        }

        public void OnRelease()
        {
            foreach (AssetBundle bundle in bundles.Values)
            {
                // false keeps assets already loaded from these bundles alive.
                bundle.Unload(false);
            }
            s_instance = null;
        }
    }
}
