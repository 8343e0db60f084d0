// Stand-in for the game's networking layer: ZNet (session, time, peers), ZDOMan/ZDO/ZDOID/ZDOVars
// (networked object data), ZNetView/ZNetScene (objects bound to ZDOs, prefab registry), ZRoutedRpc
// (named remote calls, delivered locally on a single-player host) and ZPackage (binary payloads).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ZNetPeer
{
}

public class ZNet : MonoBehaviour
{
    public static ZNet instance;
    public class PlayerInfo
    {
        public ZDOID m_characterID;
    }

    private static long s_uid;
    /// <summary>
    /// Fixed at true with no setter, so every session in this stub acts as the host, while in the
    /// game a client that joins another peer's world is not the server.
    /// </summary>
    private bool m_isServer = true;
    private double m_netTime;
    private ZRoutedRpc m_routedRpc;

    public static long GetUID()
    {
        if (s_uid == 0) s_uid = new System.Random().NextInt64(1, long.MaxValue);
        return s_uid;
    }

    private void Awake()
    {
        instance = this;
        ZDOMan.instance = new ZDOMan(GetUID());
        m_routedRpc = new ZRoutedRpc(IsServer());
    }

    /// <summary>
    /// Time here starts at zero and only grows by frame deltas, or takes a value given through
    /// SetNetTime, whereas the game keeps its network time in step with the server.
    /// </summary>
    private void Update() => m_netTime += Time.deltaTime;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
        if (ZRoutedRpc.instance == m_routedRpc) ZRoutedRpc.instance = null;
    }

    public bool IsServer() => m_isServer;
    public double GetTimeSeconds() => m_netTime;

    // Host-only: the world's game time, as a loaded save would restore it.
    public void SetNetTime(double time) => m_netTime = time;

    // A single-player host has no peers.
    public ZNetPeer GetPeer(long uid) => null;

    public List<PlayerInfo> GetPlayerList()
    {
        var list = new List<PlayerInfo>();
        foreach (Player p in Player.GetAllPlayers())
        {
            if (p == null) continue;
            list.Add(new PlayerInfo { m_characterID = p.GetZDOID() });
        }
        return list;
    }
}

public struct ZDOID
{
    public static readonly ZDOID None = new ZDOID(0L);
    public long UserID { get; }

    public ZDOID(long userID) { UserID = userID; }
}

public static class ZDOVars
{
    public static readonly int s_drops = "drops".GetStableHashCode();
    public static readonly int s_stack = "stack".GetStableHashCode();
    public static readonly int s_level = "level".GetStableHashCode();
    public static readonly int s_picked = "picked".GetStableHashCode();
    public static readonly int s_pickedTime = "picked_time".GetStableHashCode();
    public static readonly int s_enabled = "enabled".GetStableHashCode();
    public static readonly int s_spawnTime = "spawntime".GetStableHashCode();
}

public class ZDO
{
    public enum ObjectType { Default, Prioritized, Solid, Terrain }

    public ZDOID m_uid;
    private Vector3 m_position;
    private Quaternion m_rotation = Quaternion.identity;
    private int m_prefab;
    private long m_owner;
    private bool m_valid = true;
    private readonly Dictionary<int, int> m_ints = new Dictionary<int, int>();
    private readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
    private readonly Dictionary<int, long> m_longs = new Dictionary<int, long>();
    private readonly Dictionary<int, string> m_strings = new Dictionary<int, string>();
    private readonly Dictionary<int, Vector3> m_vecs = new Dictionary<int, Vector3>();

    public ZDO(ZDOID id, Vector3 position, int prefab, long owner)
    {
        m_uid = id;
        m_position = position;
        m_prefab = prefab;
        m_owner = owner;
    }

    public bool IsValid() => m_valid;
    internal void Invalidate() => m_valid = false;
    public bool IsOwner() => ZDOMan.instance != null && m_owner == ZDOMan.instance.GetSessionID();
    public void SetOwner(long uid) => m_owner = uid;
    public int GetPrefab() => m_prefab;
    public Vector3 GetPosition() => m_position;
    public void SetPosition(Vector3 pos) => m_position = pos;
    public Quaternion GetRotation() => m_rotation;
    public void SetRotation(Quaternion rot) => m_rotation = rot;

    public void Set(int hash, int value, bool okForNotOwner = false) => m_ints[hash] = value;
    public void Set(int hash, float value) => m_floats[hash] = value;
    public void Set(int hash, bool value) => m_ints[hash] = value ? 1 : 0;
    public void Set(int hash, long value) => m_longs[hash] = value;
    public void Set(int hash, string value) => m_strings[hash] = value ?? "";
    public void Set(int hash, Vector3 value) => m_vecs[hash] = value;
    public void Set(string name, int value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, float value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, bool value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, long value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, string value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, Vector3 value) => Set(name.GetStableHashCode(), value);

    public int GetInt(int hash, int defaultValue = 0) => m_ints.TryGetValue(hash, out int v) ? v : defaultValue;
    public float GetFloat(int hash, float defaultValue = 0f) => m_floats.TryGetValue(hash, out float v) ? v : defaultValue;
    public bool GetBool(int hash, bool defaultValue = false) => m_ints.TryGetValue(hash, out int v) ? v != 0 : defaultValue;
    public long GetLong(int hash, long defaultValue = 0L) => m_longs.TryGetValue(hash, out long v) ? v : defaultValue;
    public string GetString(int hash, string defaultValue = "") => m_strings.TryGetValue(hash, out string v) ? v : defaultValue;
    public Vector3 GetVec3(int hash, Vector3 defaultValue) => m_vecs.TryGetValue(hash, out Vector3 v) ? v : defaultValue;
    public int GetInt(string name, int defaultValue = 0) => GetInt(name.GetStableHashCode(), defaultValue);
    public float GetFloat(string name, float defaultValue = 0f) => GetFloat(name.GetStableHashCode(), defaultValue);
    public bool GetBool(string name, bool defaultValue = false) => GetBool(name.GetStableHashCode(), defaultValue);
    public long GetLong(string name, long defaultValue = 0L) => GetLong(name.GetStableHashCode(), defaultValue);
    public string GetString(string name, string defaultValue = "") => GetString(name.GetStableHashCode(), defaultValue);
    public Vector3 GetVec3(string name, Vector3 defaultValue) => GetVec3(name.GetStableHashCode(), defaultValue);
}

public class ZDOMan
{
    public static ZDOMan instance;
    private readonly long m_sessionID;

    public ZDOMan(long sessionID) { m_sessionID = sessionID; }

    public long GetSessionID() => m_sessionID;

    /// <summary>
    /// Each ZDO made here gets a ZDOID holding only the session ID, so all ZDOs of one session are
    /// equal by ID, and none is stored in the manager; the game gives each ZDO a unique ID and
    /// keeps it so that it can be looked up and sent to peers.
    /// </summary>
    public ZDO CreateNewZDO(Vector3 position, int prefabHash)
    {
        var zdo = new ZDO(new ZDOID(m_sessionID), position, prefabHash, m_sessionID);
        return zdo;
    }

    /// <summary>
    /// Only marks the ZDO invalid, because this stub has no ZDO store to remove it from.
    /// </summary>
    public void DestroyZDO(ZDO zdo)
    {
        if (zdo == null || !zdo.IsOwner()) return;
        zdo.Invalidate();
    }
}

public class ZNetView : MonoBehaviour
{
    internal static ZDO s_initZDO;

    public bool m_persistent;
    public bool m_distant;
    public ZDO.ObjectType m_type;
    public bool m_syncInitialScale;
    private ZDO m_zdo;

    private void Awake()
    {
        if (s_initZDO != null)
        {
            m_zdo = s_initZDO;
            s_initZDO = null;
            if (m_syncInitialScale) transform.localScale = m_zdo.GetVec3("scale", transform.localScale);
        }
        else if (ZDOMan.instance != null)
        {
            m_zdo = ZDOMan.instance.CreateNewZDO(transform.position, Utils.GetPrefabName(gameObject).GetStableHashCode());
            m_zdo.SetRotation(transform.rotation);
            if (m_syncInitialScale) m_zdo.Set("scale", transform.localScale);
        }
    }

    public bool IsValid() => m_zdo != null && m_zdo.IsValid();
    public bool IsOwner() => IsValid() && m_zdo.IsOwner();
    public ZDO GetZDO() => m_zdo;
    public void ResetZDO() => m_zdo = null;

    public void ClaimOwnership()
    {
        if (IsValid() && !IsOwner() && ZDOMan.instance != null) m_zdo.SetOwner(ZDOMan.instance.GetSessionID());
    }
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();
    public Dictionary<int, GameObject> m_namedPrefabs = new Dictionary<int, GameObject>();

    private void Awake()
    {
        instance = this;
        foreach (GameObject prefab in m_prefabs)
        {
            if (prefab != null) m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
        }
    }

    private void OnDestroy() { if (instance == this) instance = null; }

    public GameObject GetPrefab(int hash)
    {
        if (m_namedPrefabs.TryGetValue(hash, out GameObject go) && go != null) return go;
        foreach (GameObject prefab in m_prefabs)
        {
            if (prefab != null && prefab.name.GetStableHashCode() == hash) return prefab;
        }
        return null;
    }

    public GameObject GetPrefab(string name) => GetPrefab(name.GetStableHashCode());

    public int GetPrefabHash(GameObject prefab) => prefab == null ? 0 : Utils.GetPrefabName(prefab).GetStableHashCode();

    public List<string> GetPrefabNames()
    {
        var names = new List<string>();
        foreach (GameObject go in new List<GameObject>(m_namedPrefabs.Values).Concat(m_prefabs))
            if (go != null && !names.Contains(go.name)) names.Add(go.name);
        return names;
    }

    public GameObject CreateObject(ZDO zdo)
    {
        GameObject prefab = GetPrefab(zdo.GetPrefab());
        if (prefab == null) return null;
        ZNetView.s_initZDO = zdo;
        try
        {
            return Instantiate(prefab, zdo.GetPosition(), zdo.GetRotation());
        }
        finally
        {
            ZNetView.s_initZDO = null;
        }
    }

    public void Destroy(GameObject go)
    {
        if (go == null) return;
        ZNetView view = go.GetComponent<ZNetView>();
        if (view != null && view.GetZDO() != null)
        {
            ZDO zdo = view.GetZDO();
            if (zdo.IsValid() && !zdo.IsOwner()) return;
            ZDOMan.instance?.DestroyZDO(zdo);
            view.ResetZDO();
        }
        UnityEngine.Object.Destroy(go);
    }
}

public class ZRoutedRpc
{
    public static ZRoutedRpc instance;
    public const long Everybody = 0L;
    private readonly Dictionary<int, Action<long, object[]>> m_functions = new Dictionary<int, Action<long, object[]>>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ZRoutedRpc(bool server)
    {
        instance = this;
    }

    /// <summary>
    /// Handlers are kept in this object only, and calls are never sent over the network as they are
    /// in the game.
    /// </summary>
    public void Register<T>(string name, Action<long, T> f) => m_functions[name.GetStableHashCode()] = (s, p) => f(s, (T)p[0]);

    public void InvokeRoutedRPC(long targetPeerID, string methodName, params object[] parameters)
    {
        long self = ZNet.GetUID();
        if (targetPeerID != Everybody && targetPeerID != self) return;
        if (!m_functions.TryGetValue(methodName.GetStableHashCode(), out Action<long, object[]> f)) return;
        var delivered = new object[parameters?.Length ?? 0];
        for (int i = 0; i < delivered.Length; i++)
        {
            delivered[i] = parameters[i] is ZPackage pkg ? new ZPackage(pkg.GetArray()) : parameters[i];
        }
        f(self, delivered);
    }
}

/// <summary>
/// Holds only int and Vector3 values, unlike the game's ZPackage, which also reads and writes
/// strings, longs, floats and other types.
/// </summary>
public class ZPackage
{
    private readonly MemoryStream m_stream = new MemoryStream();
    private readonly BinaryWriter m_writer;
    private readonly BinaryReader m_reader;
    private long m_readPos;

    public ZPackage()
    {
        m_writer = new BinaryWriter(m_stream);
        m_reader = new BinaryReader(m_stream);
    }

    public ZPackage(byte[] data) : this() { m_stream.Write(data, 0, data.Length); }

    public byte[] GetArray() => m_stream.ToArray();

    private BinaryWriter W()
    {
        m_stream.Position = m_stream.Length;
        return m_writer;
    }

    private T R<T>(Func<BinaryReader, T> read)
    {
        m_stream.Position = m_readPos;
        T v = read(m_reader);
        m_readPos = m_stream.Position;
        return v;
    }

    public void Write(int data) => W().Write(data);
    public void Write(Vector3 v) { BinaryWriter w = W(); w.Write(v.x); w.Write(v.y); w.Write(v.z); }

    public int ReadInt() => R(r => r.ReadInt32());
    public Vector3 ReadVector3() => R(r => new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()));
}
