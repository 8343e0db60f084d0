// Stands in for Jotunn's prefab manager (Jotunn.Managers.PrefabManager): clones kept inactive,
// prefabs registered into the game's scene, a by-name lookup over loaded objects, and the
// "vanilla prefabs available" event.
using System;
using System.Collections.Generic;
using BepInEx.Logging;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Jotunn.Managers
{
    public class PrefabManager
    {
        private static PrefabManager _instance;
        private static readonly ManualLogSource Log = BepInEx.Logging.Logger.CreateLogSource("Jotunn");

        public static PrefabManager Instance => _instance ??= new PrefabManager();

        /// <summary>Raised once the game's own prefabs can be looked up.</summary>
        public static event Action OnVanillaPrefabsAvailable;

        private readonly List<GameObject> _prefabs = new List<GameObject>();
        private GameObject _container;

        /// <summary>Inactive parent of every clone, so a clone's components never wake up.</summary>
        private Transform Container
        {
            get
            {
                if (_container == null)
                {
                    _container = new GameObject("Prefabs");
                    _container.SetActive(false);
                }
                return _container.transform;
            }
        }

        /// <summary>Copies <paramref name="baseGameObject"/> under the inactive container, named <paramref name="name"/>.</summary>
        public GameObject CreateClonedPrefab(string name, GameObject baseGameObject)
        {
            if (string.IsNullOrEmpty(name) || baseGameObject == null)
            {
                Log.LogError($"Failed to clone prefab '{name}': no name or no source object.");
                return null;
            }
            var clone = Object.Instantiate(baseGameObject, Container);
            clone.name = name;
            return clone;
        }

        /// <summary>Keeps the prefab and registers it into the current scene's prefab tables.</summary>
        public void AddPrefab(GameObject prefab)
        {
            if (prefab == null)
            {
                Log.LogError("Failed to add prefab: it is null.");
                return;
            }
            foreach (var p in _prefabs)
            {
                if (p != null && p.name == prefab.name)
                {
                    Log.LogWarning($"Prefab '{prefab.name}' already added.");
                    return;
                }
            }
            _prefabs.Add(prefab);
            if (ZNetScene.instance != null)
            {
                ZNetScene.instance.m_prefabs.Add(prefab);
                ZNetScene.instance.m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
            }
        }

        /// <summary>An added prefab of that name, else the first loaded GameObject of that name.</summary>
        public GameObject GetPrefab(string name)
        {
            foreach (var p in _prefabs)
                if (p != null && p.name == name) return p;
            return Cache.GetPrefab<GameObject>(name);
        }

        /// <summary>Host side: the game's prefabs are loaded; runs every subscriber, each failure logged on its own.</summary>
        public static void RaiseVanillaPrefabsAvailable()
        {
            var handlers = OnVanillaPrefabsAvailable;
            if (handlers == null) return;
            foreach (Action handler in handlers.GetInvocationList())
            {
                try { handler(); }
                catch (Exception e) { Log.LogError($"Exception in OnVanillaPrefabsAvailable handler {handler.Method.DeclaringType?.Name}.{handler.Method.Name}: {e}"); }
            }
        }

        /// <summary>Lookup of every loaded object of a type by name (a component by its GameObject's name).</summary>
        public static class Cache
        {
            public static Dictionary<string, Object> GetPrefabs(Type type)
            {
                var result = new Dictionary<string, Object>();
                foreach (var obj in Resources.FindObjectsOfTypeAll(type))
                {
                    if (obj == null) continue;
                    string name = obj is Component c ? c.gameObject.name : obj.name;
                    if (name != null && !result.ContainsKey(name)) result.Add(name, obj);
                }
                return result;
            }

            public static T GetPrefab<T>(string name) where T : Object =>
                GetPrefabs(typeof(T)).TryGetValue(name, out var obj) ? obj as T : null;
        }
    }
}
