using LuaInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// Loads each asset bundle from persistentDataPath once and keeps it until DisposeAll.
    /// </summary>
    public class AssetBundleManager
    {
        private static AssetBundleManager m_instance = null;
        private Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();

        public static AssetBundleManager Instance
        {
            get { return m_instance ?? (m_instance = new AssetBundleManager()); }
        }

        public static bool IsInited()
        {
            return m_instance != null;
        }

        /// <summary>Calls back with the bundle, or with null when its file is missing; func, when
        /// given, is called with it too.</summary>
        public void LoadAsset(string abName, Action<AssetBundle> callback, LuaFunction func = null)
        {
            AssetBundle bundle;
            if (!_bundles.TryGetValue(abName, out bundle))
            {
                bundle = AssetBundle.LoadFromFile(Application.persistentDataPath + "/" + abName);
                if (bundle != null) _bundles[abName] = bundle;
            }
            if (callback != null) callback(bundle);
            if (func != null) func.Call(bundle);
        }

        /// <summary>Unloads and forgets every kept bundle not named in except.</summary>
        public void DisposeAll(string[] except)
        {
            foreach (string abName in _bundles.Keys.Except(except).ToList())
            {
                _bundles[abName].Unload(true);
                _bundles.Remove(abName);
            }
        }
    }
}
